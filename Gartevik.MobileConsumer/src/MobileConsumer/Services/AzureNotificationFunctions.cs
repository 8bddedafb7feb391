/*
 * Static entry points that run push-notification registration only when a user is logged in and a
 * connection is available. They then hand off to the IAzureNotificationDeviceInstallationService
 * resolved from ViewModelLocator. Each action has an awaitable Task method and an async void
 * wrapper for fire-and-forget calls; the wrapper repeats the same check before awaiting the Task
 * version. RegisterAzureNotificationAsync logs and rethrows. The deregister method and both
 * wrappers pass errors to ExceptionHandler.HandleException and do not rethrow.
 */
using System;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.MobileConsumer.ViewModels;

namespace Gartevik.MobileConsumer.Services
{
    public static class AzureNotificationFunctions
    {
        #region Public

        public static async Task RegisterAzureNotificationAsync()
        {
            try
            {
                // When logged out or offline, nothing is sent and the task completes normally.
                if (App.SettingsService.IsLoggedIn && Functions.IsInternetAvailable(false))
                {
                    IAzureNotificationDeviceInstallationService azureNotificationDeviceInstallationService = ViewModelLocator.Resolve<IAzureNotificationDeviceInstallationService>();
                    await azureNotificationDeviceInstallationService.RegisterDeviceAsync();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Callers cannot await an async void method or observe its exceptions. The failure that
        /// RegisterAzureNotificationAsync rethrows is therefore caught and handled here.
        /// </summary>
        public static async void RegisterAzureNotification()
        {
            try
            {
                if (App.SettingsService.IsLoggedIn && Functions.IsInternetAvailable(false))
                {
                    await RegisterAzureNotificationAsync();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
        }

        /// <summary>
        /// Unlike the register variant, this handles errors instead of rethrowing. An awaiting
        /// caller sees a normal completion even when the server call failed.
        /// </summary>
        public static async Task DeregisterAzureNotificationAsync()
        {
            try
            {
                if (App.SettingsService.IsLoggedIn && Functions.IsInternetAvailable(false))
                {
                    IAzureNotificationDeviceInstallationService azureNotificationDeviceInstallationService = ViewModelLocator.Resolve<IAzureNotificationDeviceInstallationService>();
                    await azureNotificationDeviceInstallationService.DeregisterDeviceAsync();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
        }

        /// <summary>
        /// Fire-and-forget twin of DeregisterAzureNotificationAsync. That method already handles
        /// its own errors, so this catch only sees failures from the check itself.
        /// </summary>
        public static async void DeregisterAzureNotification()
        {
            try
            {
                if (App.SettingsService.IsLoggedIn && Functions.IsInternetAvailable(false))
                {
                    await DeregisterAzureNotificationAsync();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
        }

        #endregion
    }
}
