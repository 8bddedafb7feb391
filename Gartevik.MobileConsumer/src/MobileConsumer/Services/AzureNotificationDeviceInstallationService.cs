/*
 * Registers and removes this device's push-notification installation through the server's
 * api/AzureNotification routes. RegisterDeviceAsync builds two tags from the licence ID and
 * consumer GUID. It asks the platform IDeviceInstallationService for an installation carrying
 * those tags and posts it to UpdateInstallation. DeregisterDeviceAsync posts only the installation
 * ID to DeleteInstallation and caches the reply's push channel and tags in settings.
 * RefreshRegistrationAsync registers again only when the platform token is present, differs from
 * the cached one, and a user is logged in. All three methods log and rethrow failures.
 */
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.MobileConsumer.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The base class supplies the request provider and the route prefix. DeviceInstallation is
    /// only the generic item type here; each method builds its own route instead of using the
    /// inherited CRUD calls.
    /// </summary>
    public class AzureNotificationDeviceInstallationService : BaseDataService<DeviceInstallation>, IAzureNotificationDeviceInstallationService
    {
        public AzureNotificationDeviceInstallationService(IRequestProvider requestProvider) : base(requestProvider, "api/AzureNotification")
        {
        }

        public async Task<DeviceInstallation> RegisterDeviceAsync()
        {
            try
            {
                var tags = new List<string>();

                // Example: with licence ID 12 the tags are "12-live_broadcast_all", which is the
                // same for every consumer under that licence, and "12-" followed by this
                // consumer's GUID.
                tags.Add($"{App.LicenceID}-live_broadcast_all");
                tags.Add($"{App.LicenceID}-{App.SettingsService.ConsumerGUID}");

                var deviceInstallationService = ServiceContainer.Resolve<IDeviceInstallationService>();
                var deviceInstallation = deviceInstallationService.GetDeviceInstallation(tags.ToArray());

                // The route is the API base, then ApiUrlBase (the constructor's
                // api/AzureNotification), then the action name.
                string fullRoute = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "UpdateInstallation");
                // The server's DeviceInstallation reply is returned as received. Nothing is cached
                // in settings on this path.
                return await _requestProvider.PostAsync<DeviceInstallation>(fullRoute, deviceInstallation, "", false);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        public async Task DeregisterDeviceAsync()
        {
            try
            {
                var deviceInstallationService = ServiceContainer.Resolve<IDeviceInstallationService>();
                var installationId = deviceInstallationService.GetDeviceId();

                // Only InstallationId is set; every other field keeps its default value.
                var deviceInstallation = new DeviceInstallation();
                deviceInstallation.InstallationId = installationId;

                string fullRoute = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "DeleteInstallation");
                var result = await _requestProvider.PostAsync<DeviceInstallation>(fullRoute, deviceInstallation, "", false);
                if (result != null)
                {
                    // RefreshRegistrationAsync compares the cached token against the platform
                    // token. Tags are stored as a JSON string because the setting holds text.
                    App.SettingsService.AzureNotificationToken = result.PushChannel;
                    App.SettingsService.AzureNotificationTags = JsonConvert.SerializeObject(result.Tags);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        public async Task RefreshRegistrationAsync()
        {
            try
            {
                var deviceInstallationService = ServiceContainer.Resolve<IDeviceInstallationService>();

                // Returns without any server call when there is no platform token yet, when the
                // cached token already equals it, or when nobody is logged in.
                if (string.IsNullOrWhiteSpace(deviceInstallationService.Token)
                    || App.SettingsService.AzureNotificationToken == deviceInstallationService.Token || !App.SettingsService.IsLoggedIn)
                    return;

                await this.RegisterDeviceAsync();
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }
    }
}
