// Stand-in for the Xam.Plugin.DeviceInfo package (not served here): the device's id, a GUID made on
// first use and kept in the app's data folder, so it stays the same across starts.
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        string Id { get; }
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }

    internal class DeviceInfoImplementation : IDeviceInfo
    {
        const string IdFile = "device-id";
        readonly object _lock = new object();
        string _id;

        public string Id
        {
            get
            {
                lock (_lock)
                {
                    if (_id == null)
                    {
                        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), IdFile);
                        if (File.Exists(path))
                        {
                            _id = File.ReadAllText(path).Trim();
                        }
                        if (string.IsNullOrEmpty(_id))
                        {
                            _id = Guid.NewGuid().ToString("N");
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            File.WriteAllText(path, _id);
                        }
                    }
                    return _id;
                }
            }
        }
    }
}
