using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Firebase.Messaging;
using Gartevik.Core.Database;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models;
using Gartevik.Core.Services;
using Gartevik.LORDAFEN.Droid.Dependencies;
using Gartevik.LORDAFEN.Droid.Services;
using Gartevik.MobileConsumer;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Plugin.CurrentActivity;
using System;
using Xamarin.Forms;

namespace Gartevik.LORDAFEN.Droid
{
    /// <summary>
    /// Hosts the Xamarin.Forms app. SplashActivity opens it at launch, and a tapped push
    /// notification opens it with the notification in its intent. SingleTop, so a notification
    /// tapped while the app runs reaches this instance through OnNewIntent.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, Android.Gms.Tasks.IOnSuccessListener
    {
        #region Constants

        /// <summary>
        /// Channel of the booking alerts; PushNotificationFirebaseMessagingService posts in it when
        /// it exists.
        /// </summary>
        public const string NotificationChannelID = "gartevik-bookingalerts";

        #endregion

        #region Lifecycle

        /// <summary>
        /// Registers the platform services before the App is built (BaseApp's constructor already
        /// opens the local database), starts Xamarin.Forms, the notification channel and the push
        /// token, and loads the App with the notification the activity was opened from.
        /// </summary>
        /// <param name="savedInstanceState">The saved instance state.</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                CrossCurrentActivity.Current.Init(this, savedInstanceState);

                DependencyService.Register<IDatabasePathService, DatabasePathService>();
                DependencyService.Register<ILocalizeCulture, LocalizeCulture>();
                DependencyService.Register<IStatusBarStyleManager, StatusBarStyleManager>();
                DependencyService.Register<IImageService, ImageService>();
                ServiceContainer.Register<IDeviceInstallationService>(() => new DeviceInstallationService());

                global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

                CreateNotificationChannel();

                // The token arrives in OnSuccess; OnNewToken of the messaging service covers later
                // changes.
                if (ServiceContainer.Resolve<IDeviceInstallationService>().NotificationsSupported)
                {
                    FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
                }

                // A cold start from a notification: App.InitNavigation opens what it points to.
                App._mobileNotification = GetMobileNotification(Intent);

                LoadApplication(new App());
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// A notification tapped while the app runs: its action is triggered in the running App.
        /// </summary>
        /// <param name="intent">The intent of the notification.</param>
        protected override void OnNewIntent(Intent intent)
        {
            try
            {
                base.OnNewIntent(intent);

                var notification = GetMobileNotification(intent);
                if (notification != null)
                {
                    ViewModelLocator.Resolve<IPushNotificationActionService>().TriggerAction(notification);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Push Notifications

        /// <summary>
        /// Receives the Firebase token asked for in OnCreate.
        /// </summary>
        /// <param name="result">The token.</param>
        public void OnSuccess(Java.Lang.Object result)
        {
            try
            {
                ServiceContainer.Resolve<IDeviceInstallationService>().Token = result.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Creates the booking alerts channel (Android 8 and later drop notifications without one).
        /// </summary>
        private void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(NotificationChannelID, "Booking alerts", NotificationImportance.High);
            var manager = (NotificationManager)GetSystemService(NotificationService);
            manager.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// The notification an intent of PushNotificationFirebaseMessagingService carries in its
        /// extras ("id", "tag", "guid", and "itemID", "itemGUID", "systemTransactionTypeID" when
        /// set); null for an intent without them, such as the launch from SplashActivity.
        /// </summary>
        /// <param name="intent">The intent the activity was opened with.</param>
        /// <returns>The notification, or null.</returns>
        public static MobileNotification GetMobileNotification(Intent intent)
        {
            var extras = intent?.Extras;
            if (extras == null || !extras.ContainsKey("id"))
            {
                return null;
            }

            var notification = new MobileNotification();

            if (int.TryParse(extras.GetString("id"), out int id))
            {
                notification.ID = id;
            }

            if (Guid.TryParse(extras.GetString("guid"), out Guid guid))
            {
                notification.GUID = guid;
            }

            if (int.TryParse(extras.GetString("itemID"), out int itemID))
            {
                notification.ItemID = itemID;
            }

            if (Guid.TryParse(extras.GetString("itemGUID"), out Guid itemGUID))
            {
                notification.ItemGUID = itemGUID;
            }

            if (int.TryParse(extras.GetString("systemTransactionTypeID"), out int systemTransactionTypeID))
            {
                notification.SystemTransactionTypeID = systemTransactionTypeID;
            }

            return notification;
        }

        #endregion
    }
}
