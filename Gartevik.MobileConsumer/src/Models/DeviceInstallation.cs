using System.Collections.Generic;

namespace Gartevik.Models
{
    /// <summary>
    /// A device's push registration: its installation id, the push platform and channel (token)
    /// and the tags the notifications are sent to.
    /// </summary>
    public class DeviceInstallation
    {
        public string InstallationId { get; set; }
        public string Platform { get; set; }
        public string PushChannel { get; set; }
        public List<string> Tags { get; set; } = new List<string>();
    }
}
