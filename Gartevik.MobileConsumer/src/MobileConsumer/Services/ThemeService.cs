/*
 * Keeps a fixed list of three themes and swaps the active one into the application's merged
 * resource dictionaries. LoadCurrentTheme restores the theme named in settings and ApplyNextTheme
 * cycles to the next ID. Both finish in SetTheme, which replaces the last merged dictionary and
 * saves the chosen name back to settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.Themes;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.Services
{
    public class ThemeService : IThemeService
    {
        public List<Theme> Themes { get; set; }
        public List<Theme> GetAllThemes() => Themes;
        public ThemeService()
        {
            // IDs must run from 1 to n without gaps, since ApplyNextTheme finds the next theme by
            // ID + 1 and wraps to 1; the first entry is the fallback theme.
            Themes = new List<Theme>
            {
                new Theme(1, nameof(LightTheme2), new LightTheme2()),
                new Theme(2, nameof(LightTheme), new LightTheme()),
                new Theme(3, nameof(LordafenTheme), new LordafenTheme()),
            };
        }

        public void LoadCurrentTheme()
        {
            try
            {
                var currentTheme = Themes[0];
                // An unset or unknown saved name keeps the first theme, and SetTheme then saves
                // that theme's name.
                if (App.SettingsService.SelectedThemeName != "")
                {
                    var setTheme = Themes.Where(x => x.Name == App.SettingsService.SelectedThemeName).FirstOrDefault();
                    if (setTheme != null)
                        currentTheme = setTheme;
                }
                SetTheme(currentTheme);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        public void ApplyNextTheme()
        {
            try
            {
                // With no matching name the int FirstOrDefault gives 0, so the next ID is 1.
                // Example: ID 2 goes to 3; ID 3 equals the maximum, so it wraps to 1.
                var currentThemeID = Themes.Where(x => x.Name == App.SettingsService.SelectedThemeName).Select(x => x.ThemeID).FirstOrDefault();
                int newThemeID = 1;
                if (currentThemeID < Themes.Max(x => x.ThemeID))
                {
                    newThemeID = currentThemeID + 1;
                }
                var newTheme = Themes.Where(x => x.ThemeID == newThemeID).FirstOrDefault();
                SetTheme(newTheme);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        
        private void SetTheme(Theme newTheme)
        {
            try
            {
                var allDictionaries = Xamarin.Forms.Application.Current.Resources.MergedDictionaries;
                if (allDictionaries != null)
                {
                    // The active theme must be the last merged dictionary; an empty list makes
                    // Last() throw.
                    var currentTheme = allDictionaries.ToList().Last(); //hack
                    allDictionaries.Remove(currentTheme);
                    allDictionaries.Add(newTheme.ResourceDictionary);
                    App.SettingsService.SelectedThemeName = newTheme.Name;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
    /// <summary>
    /// Pairs a theme's ID and name with the ResourceDictionary that SetTheme merges in.
    /// </summary>
    public class Theme
    {
        public int ThemeID { get; set; }
        public string Name { get; set; }
        public ResourceDictionary ResourceDictionary { get; set; }
        public Theme(int id, string name, ResourceDictionary resourceDictionary)
        {
            ThemeID = id;
            Name = name;
            ResourceDictionary = resourceDictionary;
        }
    }
}
