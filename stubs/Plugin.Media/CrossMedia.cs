// Stand-in for the Xam.Plugin.Media package (not served here): a device without a camera; picking a
// photo hands on to Xamarin.Essentials' MediaPicker (the file that the screen or the environment names).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int? MaxWidthHeight { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int? MaxWidthHeight { get; set; }
        public bool? AllowCropping { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool RotateImage { get; set; } = true;
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public long DesiredSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    /// <summary>
    /// A picked or taken file.
    /// </summary>
    public class MediaFile : IDisposable
    {
        readonly Func<Stream> _open;

        public MediaFile(string path, Func<Stream> open)
        {
            Path = path;
            _open = open;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return _open();
        }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    /// <summary>
    /// No camera: taking a photo or a video is not supported and gives null.
    /// </summary>
    internal class MediaImplementation : IMedia
    {
        public bool IsCameraAvailable => false;

        public bool IsTakePhotoSupported => false;

        public bool IsPickPhotoSupported => true;

        /// <summary>
        /// Gives null at once without opening a camera; the real plugin opens the device's camera
        /// screen and gives the taken photo.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult<MediaFile>(null);
        }

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            return Task.FromResult<MediaFile>(null);
        }

        /// <summary>
        /// The options are ignored here, so PhotoSize and MaxWidthHeight don't shrink the picked
        /// photo as they do in the real plugin.
        /// </summary>
        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var file = await Xamarin.Essentials.MediaPicker.PickPhotoAsync();
            if (file == null)
            {
                return null;
            }
            return new MediaFile(file.FullPath, () => File.OpenRead(file.FullPath));
        }
    }
}
