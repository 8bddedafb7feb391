using System;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;

namespace Gartevik.MobileConsumer
{
    /// <summary>
    /// Start of the application: the settings, licence and local database every part reads
    /// through App, set up by InitApp before the first page is shown.
    /// </summary>
    public partial class App
    {
        #region Static Fields

        /// <summary>
        /// Settings and session of the user, read by the models' constructors, so it is set first.
        /// </summary>
        public static ISettingsService SettingsService { get; set; }

        /// <summary>
        /// The app's SQLite database, used by the data services that keep local rows.
        /// </summary>
        public static MobileConsumerDatabase LocalDatabase { get; set; }

        /// <summary>
        /// Licence key of this build, sent with every call made without a token. This build has no
        /// licence: the empty GUID, which the licence server refuses, so the licensed features
        /// (update check, sign-up links, member request) stay closed.
        /// </summary>
        public static string LicenceKey = "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// ID of the licence; 0 while the build has none.
        /// </summary>
        public static int LicenceID = 0;

        /// <summary>
        /// Tenant of this build, sent as a header when set; empty while no tenant is set.
        /// </summary>
        public static string TenantGUID = string.Empty;

        /// <summary>
        /// The notification the app was started from, handed over by the platform (MainActivity)
        /// before the app starts; InitNavigation opens what it points to and clears it.
        /// </summary>
        public static MobileNotification _mobileNotification;

        #endregion

        #region Overidden Methods

        /// <summary>
        /// Called by BaseApp's constructor: loads the resources of App.xaml, then the settings,
        /// the local database and the stored theme, which replaces the default one merged last.
        /// </summary>
        public override void InitApp()
        {
            try
            {
                InitializeComponent();

                SettingsService = ViewModelLocator.Resolve<ISettingsService>();
                LocalDatabase = new MobileConsumerDatabase();

                ViewModelLocator.Resolve<IThemeService>().LoadCurrentTheme();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        #endregion
    }
}
