using Android.App;
using Android.Gms.Common;
using Android.Provider;
using System;
using System.Collections.Generic;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;

namespace Gartevik.LORDAFEN.Droid.Services
{
    /// <summary>
    /// Our Android implementation of Device Installation
    /// </summary>
    public class DeviceInstallationService : IDeviceInstallationService
    {
        public string Token { get; set; }

        /// <summary>
        /// Gets whether push notifications are supported on this device
        /// </summary>
        public bool NotificationsSupported => GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context) == ConnectionResult.Success;

        /// <summary>
        /// Gets an ID that represents the installation
        /// <remarks>Make sure you use something that is stable. Don't use Android IDs if you plan to just use FCMs to talk directly 
        /// since those change when apps are removed and reinstalled</remarks>
        /// </summary>
        /// <returns>The ID</returns>
        public string GetDeviceId()
        {
            // Android ID can change when the app is removed and reinstalled or the device is
            // reset, so the installation id may change with it.
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }

        /// <summary>
        /// Returns a device installation object that is sent to a backend
        /// to register for push notifications
        /// </summary>
        /// <param name="tags">The tags</param>
        /// <returns>The device installation</returns>
        public DeviceInstallation GetDeviceInstallation(params string[] tags)
        {
            if (!NotificationsSupported)
            {
                throw new Exception(GetPlayServicesError());
            }

            if (string.IsNullOrWhiteSpace(Token))
            {
                throw new Exception("Unable to resolve token for FCM");
            }

            var installation = new DeviceInstallation
            {
                InstallationId = GetDeviceId(),
                Platform = "fcm",
                PushChannel = Token
            };

            // Tags are appended to whatever the new DeviceInstallation already holds in Tags.
            installation.Tags.AddRange(tags);

            return installation;
        }

        /// <summary>
        /// Gets the Google Play Services error.
        /// </summary>
        /// <returns>The Google Play Services error.</returns>
        private string GetPlayServicesError()
        {
            // Re-queries availability so the message matches the current state. The Success branch
            // is reached only if availability changed since the check in the caller.
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context);

            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    return GoogleApiAvailability.Instance.GetErrorString(resultCode);
                }
                else
                {
                    return "This device is not supported";
                }
            }
            else
            {
                return "An error occurred preventing the use of push notifications";
            }
        }

    }
}
