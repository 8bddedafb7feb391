// Part of the headless Xamarin.Forms platform (stand-in for Android's ticker, device info, system
// resources, property store and isolated storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Animation ticker: while enabled, sends a frame signal to the main-thread queue every 16 ms.
    /// </summary>
    internal class HeadlessTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer()
        {
            _timer?.Dispose();
            // Frames come from a pool timer every 16 ms and run only when the main-thread queue is
            // pumped, unlike Xamarin.Forms on Android, where the display's frame timing drives the
            // ticker.
            _timer = new Timer(_ => Forms.MainThread.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// A phone screen of 1080 x 1920 pixels at a scale of 2.625, portrait.
    /// </summary>
    internal class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        /// <summary>
        /// These sizes are fixed here and work out to about 411.4 x 731.4 (1080 / 2.625, 1920 /
        /// 2.625), unlike Xamarin.Forms on Android, which reads the display's metrics.
        /// </summary>
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    /// <summary>
    /// The platform's system styles: none beyond the defaults.
    /// </summary>
    internal class HeadlessSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // The dictionary is empty here, so Device.Styles keys find nothing, unlike
            // Xamarin.Forms on Android, which fills in those system styles.
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// Keeps Application.Properties in the file PropertyStore.forms in the app's data folder
    /// (Environment.SpecialFolder.Personal), written with the DataContractSerializer.
    /// </summary>
    internal class HeadlessDeserializer : IDeserializer
    {
        const string PropertyStoreFile = "PropertyStore.forms";
        static readonly object _fileLock = new object();

        static string StorePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), PropertyStoreFile);

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (_fileLock)
            {
                IDictionary<string, object> result = null;
                try
                {
                    if (File.Exists(StorePath))
                    {
                        using (var stream = File.OpenRead(StorePath))
                        using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
                        {
                            var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                            result = (IDictionary<string, object>)serializer.ReadObject(reader);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[properties] could not read " + StorePath + ": " + ex.Message);
                }
                return Task.FromResult(result);
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (_fileLock)
            {
                var path = StorePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var temp = path + ".tmp";
                using (var stream = File.Create(temp))
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    serializer.WriteObject(writer, new Dictionary<string, object>(properties));
                }
                File.Copy(temp, path, true);
                File.Delete(temp);
                return Task.CompletedTask;
            }
        }
    }

    /// <summary>
    /// App storage in a folder of this machine.
    /// </summary>
    internal class HeadlessIsolatedStorageFile : IIsolatedStorageFile
    {
        readonly string _root;

        public HeadlessIsolatedStorageFile(string root)
        {
            _root = root;
        }

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
