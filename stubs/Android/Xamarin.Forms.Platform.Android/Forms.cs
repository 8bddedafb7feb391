// Stand-in for Xamarin.Forms.Platform.Android's Forms class (the Android platform of Xamarin.Forms is
// not served for net10.0): Init installs a headless platform, so pages, bindings, DependencyService,
// timers and Application.Properties work in a plain .NET process with no screen.
using System;
using System.Threading;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    /// <summary>
    /// Starts Xamarin.Forms on the headless platform. The thread that calls Init is the main thread;
    /// work sent to it with Device.BeginInvokeOnMainThread waits in a queue until PumpMainThread runs it.
    /// </summary>
    public static class Forms
    {
        #region Properties

        static readonly object _initLock = new object();

        /// <summary>
        /// True once Init has installed the platform.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The activity handed to Init (null when started without one).
        /// </summary>
        public static object Context { get; private set; }

        /// <summary>
        /// The main-thread queue of the headless platform.
        /// </summary>
        internal static HeadlessMainThread MainThread { get; } = new HeadlessMainThread();

        /// <summary>
        /// Raised when the app asks to quit (Application.Quit).
        /// </summary>
        public static event EventHandler QuitRequested;

        #endregion

        #region Init

        /// <summary>
        /// Installs the headless platform, as Forms.Init(activity, savedInstanceState) does on Android.
        /// Calling it again does nothing.
        /// </summary>
        public static void Init(object activity, object bundle)
        {
            lock (_initLock)
            {
                Context = activity ?? Context;
                if (IsInitialized)
                {
                    return;
                }

                MainThread.SetMainThread(Thread.CurrentThread);

                // On Android the app's data folder (Personal) always exists; here it is made so.
                Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

                Device.PlatformServices = new HeadlessPlatformServices();
                Device.Info = new HeadlessDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);

                DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResourcesProvider>();
                DependencyService.Register<IDeserializer, HeadlessDeserializer>();

                Ticker.SetDefault(new HeadlessTicker());

                // A console program's own thread has no context: give it the queue, so awaits on the
                // main thread come back to it. A test runner's or a pool thread keeps what it has.
                if (SynchronizationContext.Current == null && !Thread.CurrentThread.IsThreadPoolThread)
                {
                    SynchronizationContext.SetSynchronizationContext(MainThread.SynchronizationContext);
                }

                IsInitialized = true;
            }
        }

        /// <summary>
        /// Installs the headless platform without an activity.
        /// </summary>
        public static void Init()
        {
            Init(null, null);
        }

        #endregion

        #region Main thread

        /// <summary>
        /// Runs the main-thread work queued so far (and the work it queues in turn) on the calling
        /// thread, which counts as the main thread meanwhile. Returns how many items ran.
        /// </summary>
        public static int PumpMainThread()
        {
            return MainThread.Pump();
        }

        /// <summary>
        /// Pumps the main-thread queue until done() is true or the timeout passes. Returns done().
        /// </summary>
        public static bool PumpMainThreadUntil(Func<bool> done, TimeSpan timeout)
        {
            return MainThread.PumpUntil(done, timeout);
        }

        /// <summary>
        /// True while the calling thread is the main thread or is pumping the queue.
        /// </summary>
        public static bool IsMainThread => MainThread.IsMainThread;

        internal static void RequestQuit()
        {
            QuitRequested?.Invoke(null, EventArgs.Empty);
        }

        #endregion
    }
}
