using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The platform's push registration (implemented by the Android head, handed out through
    /// ServiceContainer).
    /// </summary>
    public interface IDeviceInstallationService
    {
        string Token { get; set; }
        bool NotificationsSupported { get; }
        string GetDeviceId();
        DeviceInstallation GetDeviceInstallation(params string[] tags);
    }
}
