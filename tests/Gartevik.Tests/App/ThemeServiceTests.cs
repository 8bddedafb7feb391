/*
 * Checks the theme service against the app that TestApp.Start brings up. The service puts the
 * chosen theme's dictionary last in the application's merged dictionaries and keeps its name in
 * SettingsService.SelectedThemeName. SettingsService is reached as a static on the app type, so
 * each test first sets the stored name it starts from.
 */
using System.Linq;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xunit;
using MobileApp = Gartevik.MobileConsumer.App;

namespace Gartevik.Tests.App
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class ThemeServiceTests
    {
        public ThemeServiceTests()
        {
            TestApp.Start();
        }

        [Fact]
        public void ApplyNextTheme_cycles_the_themes_and_keeps_the_choice()
        {
            var themeService = ViewModelLocator.Resolve<IThemeService>();
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            // The count is compared again after three switches: each switch must replace the theme
            // dictionary in front, not add another one.
            int count = dictionaries.Count;
            MobileApp.SettingsService.SelectedThemeName = "LightTheme2";

            // Starting from LightTheme2, three steps give LightTheme, then LordafenTheme, then
            // LightTheme2 again, so the cycle wraps back to where it began.
            var seen = Enumerable.Range(0, 3).Select(i =>
            {
                themeService.ApplyNextTheme();
                // The theme now named in the settings must be the last merged dictionary, compared
                // by reference and not by content.
                Assert.Same(themeService.Themes.Single(x => x.Name == MobileApp.SettingsService.SelectedThemeName).ResourceDictionary, dictionaries.Last());
                return MobileApp.SettingsService.SelectedThemeName;
            }).ToList();

            Assert.Equal(new[] { "LightTheme", "LordafenTheme", "LightTheme2" }, seen);
            Assert.Equal(count, dictionaries.Count);
        }

        [Fact]
        public void LoadCurrentTheme_shows_the_stored_theme_or_the_first_one()
        {
            var themeService = ViewModelLocator.Resolve<IThemeService>();
            var dictionaries = Application.Current.Resources.MergedDictionaries;

            MobileApp.SettingsService.SelectedThemeName = "LordafenTheme";
            themeService.LoadCurrentTheme();
            Assert.Same(themeService.Themes[2].ResourceDictionary, dictionaries.Last());

            // An unknown stored name falls back to Themes[0], and the setting is rewritten to that
            // theme's name, LightTheme2.
            MobileApp.SettingsService.SelectedThemeName = "NoSuchTheme";
            themeService.LoadCurrentTheme();
            Assert.Same(themeService.Themes[0].ResourceDictionary, dictionaries.Last());
            Assert.Equal("LightTheme2", MobileApp.SettingsService.SelectedThemeName);
        }
    }
}
