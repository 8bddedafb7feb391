using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Registers this device's push installation with the backend and removes it.
    /// </summary>
    public interface IAzureNotificationDeviceInstallationService
    {
        Task<DeviceInstallation> RegisterDeviceAsync();
        Task DeregisterDeviceAsync();
        Task RefreshRegistrationAsync();
    }
}
