// Part of the headless Xamarin.Forms platform (stand-in for Android's platform services): main thread,
// timers, assemblies, named sizes, hashes, streams and app storage for a process with no screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Device.PlatformServices of the headless platform. RuntimePlatform is "Android".
    /// </summary>
    internal class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient _httpClient = new HttpClient();

        public bool IsInvokeRequired => !Forms.MainThread.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            Forms.MainThread.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker();
        }

        /// <summary>
        /// The loaded assemblies, after loading every Gartevik assembly beside the program, so that
        /// DependencyService and the XAML registrar find the [assembly: Dependency] types in them.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            try
            {
                var loaded = AppDomain.CurrentDomain.GetAssemblies();
                var names = new HashSet<string>(loaded.Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
                foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "Gartevik*.dll"))
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    if (!names.Contains(name))
                    {
                        try
                        {
                            Assembly.Load(new AssemblyName(name));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("[platform] could not load " + name + ": " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[platform] " + ex.Message);
            }

            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? ""));
                return string.Concat(bytes.Select(b => b.ToString("x2")));
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>
        /// Android's text sizes in scaled pixels.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        /// <summary>
        /// There are no native views: text is measured at a fixed width per character and one line
        /// height, other views at a small fixed size, so layouts get sensible non-zero sizes.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14;
            switch (view)
            {
                case Label label:
                    text = label.Text ?? string.Concat(label.FormattedText?.Spans.Select(s => s.Text) ?? Enumerable.Empty<string>());
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    break;
                case InputView input:
                    text = input.Placeholder;
                    break;
            }

            var width = text == null ? 40 : Math.Max(1, text.Length) * fontSize * 0.6;
            var height = fontSize * 1.4;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
            {
                var lines = Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
                height *= lines;
            }
            return new SizeRequest(new Size(width, height));
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return _httpClient.GetStreamAsync(uri);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new HeadlessIsolatedStorageFile(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create));
        }

        /// <summary>
        /// No browser here: prints the address that would be opened.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("[open uri] " + uri);
        }

        public void QuitApplication()
        {
            Forms.RequestQuit();
        }

        /// <summary>
        /// Timers fire on a thread-pool timer and run their callback on the main-thread queue; the
        /// timer repeats while the callback returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                Forms.MainThread.Post(() =>
                {
                    bool again;
                    try
                    {
                        again = callback();
                    }
                    catch
                    {
                        timer.Dispose();
                        throw;
                    }

                    if (again)
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        timer.Dispose();
                    }
                });
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }
}
