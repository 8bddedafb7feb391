using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Database;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Resources;
using Gartevik.Core.Services;
using Gartevik.LORDAFEN.Droid;
using Gartevik.LORDAFEN.Droid.CustomRenderers;
using Gartevik.LORDAFEN.Droid.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views;
using Gartevik.Shared.Enumerations;
using Gartevik.Tests.Api;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static Gartevik.Tests.Ui;
using AColor = Android.Graphics.Color;
using MobileApp = Gartevik.MobileConsumer.App;

namespace Gartevik.Tests.Jobs
{
    /// <summary>
    /// Jobs 28 to 31 (push, language, error log, Android look) on the app launched from its
    /// launcher activity through the Android stand-in, as on a device.
    /// </summary>
    [Collection(HeadlessPlatformCollection.Name)]
    public class PlatformJobTests : IClassFixture<ApiServerFixture>, IDisposable
    {
        private readonly GartevikApi.ApiServer _server;

        public PlatformJobTests(ApiServerFixture fixture)
        {
            _server = fixture.Server;
            // An alert is dismissed, as a user does, so no flow waits on one.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alert.SetResult(false));
            ActivityHost.Reset();
            ActivityHost.StartLauncher(typeof(MainActivity).Assembly);
            MobileApp.SettingsService.ApiConnectionString = _server.Url + "/";
            // No one signed in, as ApiTestBase starts; what the start still loads ends first.
            Run(() => MobileApp.SettingsService.Logout());
            Settle();
        }

        /// <summary>
        /// The app closed, and the other tests' platform services back (as PushNotificationTests).
        /// </summary>
        public void Dispose()
        {
            Settle();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            ActivityHost.Reset();
            Xamarin.Forms.Application.Current = null;
            MobileApp._mobileNotification = null;
            DependencyService.Register<IDatabasePathService, TestDatabasePathService>();
            DependencyService.Register<ILocalizeCulture, TestLocalizeCulture>();
            ServiceContainer.Register<IDeviceInstallationService>(() => new DeviceInstallationService());
        }

        private static IEnumerable<Element> Tree(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        private static void Set(BindableObject field, string name, object value) =>
            field.SetValue((BindableProperty)field.GetType().GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null), value);

        private static Page TopPage => Shell.Current?.Navigation.NavigationStack.LastOrDefault() ?? Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last();

        /// <summary>
        /// Job 28: signed in, the installation is on the backend; a booking message tapped with the
        /// app closed opens that booking; signing out deletes the installation.
        /// </summary>
        [Fact]
        public void A_booking_push_tapped_with_the_app_closed_opens_the_booking_while_the_installation_is_kept_until_sign_out() => Run(async () =>
        {
            MobileApp.SettingsService.Identifier = "alice@example.com";
            MobileApp.SettingsService.Password = Encryption.Encrypt("1234", "ENCRYPTION_KEY_PLACEHOLDER");
            await ViewModelLocator.Resolve<IConsumerSessionService>().LoginAsync(SystemLoginType.Email);
            var installations = _server.State.Table("DeviceInstallation");
            WaitFor(() => installations.Count == 1 && installations[0]["PushChannel"] != null);
            Assert.Equal(ServiceContainer.Resolve<IDeviceInstallationService>().Token, installations[0]["PushChannel"].ToString());

            ActivityHost.DeliverFirebaseMessage(new Dictionary<string, string>
            {
                { "id", "101" }, { "guid", "88888888-0000-4000-8000-000000000001" }, { "title", "Booking confirmed" }, { "body", "Tennis court 1" },
                { "tag", "booking" }, { "itemID", "1" }, { "itemGUID", "44444444-0000-4000-8000-000000000001" }, { "systemTransactionTypeID", "1" },
            });
            var posted = ActivityHost.Notifications.Single();
            ActivityHost.TopActivity.Finish();
            ActivityHost.PumpMainThread();
            Assert.Empty(ActivityHost.Activities);

            ActivityHost.OpenNotification(posted);
            WaitFor(() => TopPage is BookingDetailView);
            Assert.Equal("BK000001", ((BookingDetailViewModel)TopPage.BindingContext).Booking.TransactionNo);

            await ViewModelLocator.Resolve<IConsumerSessionService>().LogoutAsync();
            WaitFor(() => installations.Count == 0);
        });

        /// <summary>
        /// Job 29: under a French device locale (no French texts), the head's culture reaches the
        /// XAML texts and Translator, which both fall back to AppResources.
        /// </summary>
        [Fact]
        public void The_pages_and_messages_take_their_texts_from_AppResources_in_the_device_culture() => Run(() =>
        {
            var saved = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                ActivityHost.Reset();
                ActivityHost.StartLauncher(typeof(MainActivity).Assembly);
                WaitFor(() => TopPage is WelcomeView);

                Assert.Equal("fr-FR", DependencyService.Get<ILocalizeCulture>().GetCurrentCultureInfo().Name);
                var buttons = Tree(TopPage).OfType<Button>().Select(b => b.Text).ToList();
                Assert.Equal(new[] { AppResources.BTN_SignUpFree, AppResources.BTN_ContinueWithGoogle, AppResources.BTN_ContinueWithFacebook, AppResources.BTN_LogIn }, buttons);
                Assert.Equal(AppResources.TOAST_LoadingDataFailed, Translator.Translate("TOAST_LoadingDataFailed"));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        });

        /// <summary>
        /// Job 30: an error in the app (a push message without any data) is written to the local
        /// exception log in the folder the head gives.
        /// </summary>
        [Fact]
        public void An_error_in_the_app_is_written_to_the_local_exception_log() => Run(() =>
        {
            var before = BaseApp.ExceptionLogDatabase.Connection.Table<ExceptionLog>().Count();

            ActivityHost.DeliverFirebaseMessage(new Dictionary<string, string>());

            var rows = BaseApp.ExceptionLogDatabase.Connection.Table<ExceptionLog>().ToList();
            Assert.Equal(before + 1, rows.Count);
            Assert.Equal(typeof(InvalidOperationException).ToString(), rows.Last().ExceptionType);
            Assert.Contains(nameof(PushNotificationFirebaseMessagingService), rows.Last().StackTrace);
        });

        /// <summary>
        /// Job 31: the status bar takes the theme's Primary colour, and the platform draws the app's
        /// custom fields with their renderers: rounded, bordered, padded background, following
        /// changes.
        /// </summary>
        [Fact]
        public void The_status_bar_has_the_theme_colour_and_the_custom_fields_are_drawn_by_their_renderers() => Run(async () =>
        {
            ActivityHost.PumpMainThread();
            var window = CrossCurrentActivity.Current.Activity.Window;
            var primary = (Color)Xamarin.Forms.Application.Current.Resources["Primary"];
            Assert.Equal(AColor.ParseColor(primary.ToHex()).ToArgb(), window.StatusBarColor.ToArgb());
            Assert.Equal(WindowManagerFlags.DrawsSystemBarBackgrounds, window.Flags);

            await ViewModelLocator.Resolve<INavigationService>().NavigateToAsync<EventViewModel>(new EventViewModelParameter { IsNew = true });
            var page = (EventView)TopPage;
            var fields = Tree(page).Where(x => x is CustomEntry || x is CustomEditor || x is CustomDatePicker).Cast<VisualElement>().ToList();
            Assert.Equal(new[] { typeof(CustomEntryRenderer), typeof(CustomEditorRenderer), typeof(CustomDatePickerRenderer) },
                fields.Select(x => Platform.GetRenderer(x).GetType()).Distinct());

            foreach (var field in fields)
            {
                Set(field, "CornerRadius", 10d);
                Set(field, "BorderThickness", 1d);
                Set(field, "BorderColor", Color.Red);
                var control = (TextView)Platform.GetRenderer(field).View;
                var background = (GradientDrawable)control.Background;
                Assert.Equal((26.25f, 2, Color.Red.ToAndroid().ToArgb()), (background.CornerRadius, background.StrokeWidth, background.StrokeColor.ToArgb()));
                Assert.Equal((13, 13, 13, 13), (control.PaddingLeft, control.PaddingTop, control.PaddingRight, control.PaddingBottom));
            }
        });
    }
}
