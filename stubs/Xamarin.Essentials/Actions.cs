// Stand-in for the Xamarin.Essentials package (its netstandard build throws on device calls): the
// device actions Gartevik starts. There is no browser, dialer, mail or map app here, so each prints
// what it would open; permissions are granted; the main thread is Xamarin.Forms' own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    #region Browser and launcher

    /// <summary>
    /// Prints the page it would open.
    /// </summary>
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[browser] " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri?.ToString());
        }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }
        public ReadOnlyFile File { get; set; }
    }

    /// <summary>
    /// Prints the address or file it would open with another app.
    /// </summary>
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[launcher] " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri?.ToString());
        }

        public static Task<bool> OpenAsync(OpenFileRequest request)
        {
            Console.WriteLine("[launcher] file " + request?.File?.FullPath);
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Prints the position the map app would show.
    /// </summary>
    public static class Map
    {
        public static Task OpenAsync(Location location)
        {
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            Console.WriteLine($"[map] {location.Latitude},{location.Longitude}");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Prints the number it would dial. An empty number is refused, as the dialer does.
    /// </summary>
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            Console.WriteLine("[phone] " + number);
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    /// <summary>
    /// Prints the mail it would compose.
    /// </summary>
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine("[email] to " + string.Join(", ", message?.To ?? new List<string>()) + ": " + message?.Subject + Environment.NewLine + message?.Body);
            return Task.CompletedTask;
        }
    }

    #endregion

    #region Permissions

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    /// <summary>
    /// Every permission is granted on this device.
    /// </summary>
    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new()
        {
            return false;
        }
    }

    #endregion

    #region Main thread

    /// <summary>
    /// Runs work on Xamarin.Forms' main thread (Device.BeginInvokeOnMainThread).
    /// </summary>
    public static class MainThread
    {
        public static bool IsMainThread => !Xamarin.Forms.Device.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return Xamarin.Forms.Device.InvokeOnMainThreadAsync(action);
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            return Xamarin.Forms.Device.InvokeOnMainThreadAsync(funcTask);
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            return Xamarin.Forms.Device.InvokeOnMainThreadAsync(func);
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            return Xamarin.Forms.Device.InvokeOnMainThreadAsync(funcTask);
        }
    }

    #endregion

    #region Media picker

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// A file the user picked.
    /// </summary>
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    /// <summary>
    /// There is no gallery: the photo is the file named by the environment variable
    /// GARTEVIK_PICK_PHOTO, or else the path that the screen stand-in returns from PathRequested.
    /// No path, or a missing file, is a cancelled pick (null).
    /// </summary>
    public static class MediaPicker
    {
        public const string PhotoPathVariable = "GARTEVIK_PICK_PHOTO";

        /// <summary>
        /// Set by the screen stand-in to ask the person for a file path (the title is the prompt).
        /// </summary>
        public static Func<string, Task<string>> PathRequested { get; set; }

        public static async Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            var path = Environment.GetEnvironmentVariable(PhotoPathVariable);
            if (string.IsNullOrWhiteSpace(path) && PathRequested != null)
            {
                path = await PathRequested(options?.Title ?? "Pick a photo");
            }

            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return null;
            }
            return new FileResult(path);
        }
    }

    #endregion
}
