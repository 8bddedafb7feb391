// Device/launcher stand-in (stubs/AndroidDevice, not part of the app): the start of Gartevik on this
// machine in place of an Android phone. It does Android's part and no more: it gives the app its
// data folder, writes the settings asked for, starts the head's launcher activity through the
// Android stand-in (stubs/Android), and then shows the app on a text screen and reads actions.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidDevice
{
    /// <summary>
    /// Options, the app's data folder, the launch and the loop that reads actions.
    /// </summary>
    internal static class Program
    {
        #region Constants

        /// <summary>
        /// The app installed on this device: the Android head.
        /// </summary>
        private const string AppAssemblyName = "Gartevik.LORDAFEN.Droid";

        private const string Usage =
@"usage: AndroidDevice [--data DIR] [--set KEY=VALUE]... [--push FILE]... [< steps.txt]
  --data DIR       the app's data folder (databases, settings); default ~/.gartevik-device
  --set KEY=VALUE  writes an app setting (Application.Properties) before the app starts,
                   e.g. --set id_apiconnectionString=http://127.0.0.1:5080/  (KEY= removes it)
  --push FILE      delivers a Firebase message (a JSON object of data keys) once the app runs
Actions are read from standard input, one a line (type 'help' for the list).";

        #endregion

        #region Properties

        /// <summary>
        /// True once the app asked to quit (Application.Quit).
        /// </summary>
        internal static bool QuitRequested { get; private set; }

        /// <summary>
        /// The app's assembly (the head), once loaded.
        /// </summary>
        internal static Assembly AppAssembly { get; private set; }

        #endregion

        #region Main

        private static int Main(string[] args)
        {
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gartevik-device");
            var settings = new List<string>();
            var pushes = new List<string>();

            for (int i = 0; i < args.Length; i++)
            {
                bool hasValue = i + 1 < args.Length;
                switch (args[i])
                {
                    case "--data" when hasValue:
                        dataFolder = args[++i];
                        break;
                    case "--set" when hasValue && args[i + 1].Contains('='):
                        settings.Add(args[++i]);
                        break;
                    case "--push" when hasValue:
                        pushes.Add(args[++i]);
                        break;
                    default:
                        Console.WriteLine(Usage);
                        return args[i] == "--help" || args[i] == "-h" ? 0 : 2;
                }
            }

            // The app's private folder, as on Android: HOME and Environment.SpecialFolder.Personal
            // (the documents folder, here) are the data folder.
            dataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("HOME", dataFolder);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", dataFolder);
            Console.WriteLine("[device] data folder " + Environment.GetFolderPath(Environment.SpecialFolder.Personal));

            WriteSettings(settings);

            HttpWatch.Start();
            Dialogs.Install();
            Forms.QuitRequested += (sender, e) => QuitRequested = true;

            try
            {
                Console.WriteLine("[device] starting " + AppAssemblyName);
                AppAssembly = Assembly.Load(new AssemblyName(AppAssemblyName));
                ActivityHost.StartLauncher(AppAssembly);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[device] the app did not start: " + ex);
                return 1;
            }

            var screen = new Screen();
            var actions = new Actions(screen);
            Settle();
            foreach (string push in pushes)
            {
                actions.Run("push " + push);
            }
            screen.Show();

            bool echo = Console.IsInputRedirected;
            while (!QuitRequested)
            {
                if (!echo)
                {
                    Console.Write("> ");
                }
                string line = Console.ReadLine();
                if (line == null)
                {
                    break;
                }

                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line.StartsWith("#"))
                {
                    // A comment in a steps file.
                    Console.WriteLine(line);
                    continue;
                }
                if (echo)
                {
                    Console.WriteLine("> " + line);
                }
                if (line == "quit")
                {
                    break;
                }

                if (actions.Run(line))
                {
                    screen.Show();
                }
            }

            Console.WriteLine("[device] off");
            return 0;
        }

        /// <summary>
        /// Writes each KEY=VALUE into the stored Application.Properties. A value takes the type of the
        /// value stored under its key (bool, int, DateTime ...); a new key holds text, or a bool for
        /// true/false. An empty value removes the key.
        /// </summary>
        private static void WriteSettings(List<string> settings)
        {
            if (settings.Count == 0)
            {
                return;
            }

            IDictionary<string, object> properties = AppProperties.Read();
            foreach (string setting in settings)
            {
                int equals = setting.IndexOf('=');
                string key = setting.Substring(0, equals).Trim();
                string value = setting.Substring(equals + 1);
                properties.TryGetValue(key, out object current);

                if (value.Length == 0)
                {
                    properties.Remove(key);
                    Console.WriteLine("[device] setting " + key + " removed");
                    continue;
                }

                object stored;
                if (current is IConvertible && !(current is string))
                {
                    stored = Convert.ChangeType(value, current.GetType(), CultureInfo.InvariantCulture);
                }
                else if (current == null && bool.TryParse(value, out bool flag))
                {
                    stored = flag;
                }
                else
                {
                    stored = value;
                }
                properties[key] = stored;
                Console.WriteLine("[device] setting " + key + " = " + stored);
            }
            AppProperties.Write(properties);
        }

        #endregion

        #region Main thread

        /// <summary>
        /// Runs <paramref name="action"/> on the app's main thread (through its queue, so awaits in it
        /// come back there) and returns when it has run; its exception is thrown here.
        /// </summary>
        internal static void OnMain(Action action)
        {
            if (!Forms.IsInitialized)
            {
                action();
                return;
            }

            Exception error = null;
            bool done = false;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    done = true;
                }
            });
            ActivityHost.PumpMainThreadUntil(() => done, TimeSpan.FromSeconds(30));
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Runs <paramref name="action"/> on a worker thread, as Android delivers to services, while
        /// the main thread goes on.
        /// </summary>
        internal static void OnWorker(Action action)
        {
            Task task = Task.Run(action);
            ActivityHost.PumpMainThreadUntil(() => task.IsCompleted, TimeSpan.FromSeconds(30));
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Pumps the main thread until the app is still: nothing queued and no HTTP request under
        /// way for <paramref name="idleMs"/>, or <paramref name="maxMs"/> passed.
        /// </summary>
        internal static void Settle(int idleMs = 300, int maxMs = 10000)
        {
            var watch = Stopwatch.StartNew();
            long lastWork = 0;
            while (watch.ElapsedMilliseconds < maxMs && !QuitRequested)
            {
                if (ActivityHost.PumpMainThread() > 0 || HttpWatch.InFlight > 0)
                {
                    lastWork = watch.ElapsedMilliseconds;
                }
                else if (watch.ElapsedMilliseconds - lastWork >= idleMs)
                {
                    return;
                }
                Thread.Sleep(10);
            }
        }

        #endregion
    }
}
