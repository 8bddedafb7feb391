// Part of the Android stand-in (no Android system here): the device's activity manager. It starts
// the app's launcher activity, runs each activity's lifecycle as Android does (launch modes,
// NoHistory, ClearTop, OnNewIntent), keeps the notifications on show and delivers Firebase messages
// to the app's messaging service. This is the public surface a device host and tests drive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Firebase.Messaging;

namespace Android.App
{
    /// <summary>
    /// Runs the app's activities and services on this device. Everything runs on the main thread:
    /// a start, a finish or a delivered intent is queued there and happens when the queue is pumped
    /// (PumpMainThread).
    /// </summary>
    public static class ActivityHost
    {
        #region Properties

        /// <summary>
        /// The Firebase messaging action a messaging service declares in its intent filter.
        /// </summary>
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        static readonly List<Activity> _stack = new List<Activity>();
        static Resources _resources;

        /// <summary>
        /// The app's assembly (the launcher activity's); null until an activity was started.
        /// </summary>
        public static Assembly AppAssembly { get; private set; }

        /// <summary>
        /// The running activities, bottom of the back stack first.
        /// </summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { lock (_stack) { return _stack.ToList(); } }
        }

        /// <summary>
        /// The activity in front, or null.
        /// </summary>
        public static Activity TopActivity
        {
            get { lock (_stack) { return _stack.LastOrDefault(); } }
        }

        /// <summary>
        /// The notifications on show, oldest first.
        /// </summary>
        public static IReadOnlyList<PostedNotification> Notifications => NotificationManager.Posted;

        /// <summary>
        /// The app's private files folder (Environment.SpecialFolder.Personal, as on Android; here
        /// $HOME/Documents).
        /// </summary>
        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);

        internal static NotificationManager NotificationManager { get; } = new NotificationManager();

        internal static ContentResolver ContentResolver { get; } = new ContentResolver();

        internal static Resources Resources => _resources ?? (_resources = new Resources());

        #endregion

        #region Main thread

        /// <summary>
        /// Runs what is queued for the main thread. Returns how many items ran.
        /// </summary>
        public static int PumpMainThread()
        {
            return Xamarin.Forms.Forms.PumpMainThread();
        }

        /// <summary>
        /// Pumps the main thread until done() holds or the timeout passes. Returns done().
        /// </summary>
        public static bool PumpMainThreadUntil(Func<bool> done, TimeSpan timeout)
        {
            return Xamarin.Forms.Forms.PumpMainThreadUntil(done, timeout);
        }

        static void Post(Action action)
        {
            Xamarin.Forms.Forms.MainThread.Post(action);
        }

        #endregion

        #region Activities

        /// <summary>
        /// Starts the app as the launcher does: the activity of <paramref name="appAssembly"/>
        /// marked [Activity(MainLauncher = true)] is started, and the main thread is pumped once,
        /// so it and the activities it starts are running on return.
        /// </summary>
        public static Activity StartLauncher(Assembly appAssembly)
        {
            // An installed app's files folder exists (Environment.SpecialFolder.Personal is empty
            // for a folder that does not).
            Directory.CreateDirectory(DataFolder);
            AppAssembly = appAssembly;
            var launcher = appAssembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null)
            {
                throw new InvalidOperationException("No activity of " + appAssembly.GetName().Name + " has MainLauncher = true");
            }

            StartActivity(new Intent(Application.Context, launcher).AddFlags(ActivityFlags.NewTask));
            PumpMainThread();
            return TopActivity;
        }

        /// <summary>
        /// Queues the start of the activity the intent names.
        /// </summary>
        public static void StartActivity(Intent intent)
        {
            Post(() => Launch(intent));
        }

        /// <summary>
        /// Queues the back key for the activity in front.
        /// </summary>
        public static void Back()
        {
            Post(() => TopActivity?.OnBackPressed());
        }

        internal static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            Post(() =>
            {
                bool wasTop;
                lock (_stack)
                {
                    if (!_stack.Contains(activity))
                    {
                        return;
                    }
                    wasTop = _stack.Last() == activity;
                    _stack.Remove(activity);
                }

                if (wasTop)
                {
                    Bring(activity, Level.Started);
                    var below = TopActivity;
                    if (below != null)
                    {
                        Bring(below, Level.Resumed);
                    }
                }
                Bring(activity, Level.None);
            });
        }

        static void Launch(Intent intent)
        {
            var type = intent.ComponentType;
            if (AppAssembly == null)
            {
                AppAssembly = type.Assembly;
            }

            var attribute = type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
            var singleTop = attribute.LaunchMode != LaunchMode.Multiple || (intent.Flags & ActivityFlags.SingleTop) != 0;

            // ClearTop, SingleTask and SingleInstance bring a running instance to the front and
            // finish the activities above it.
            Activity running;
            lock (_stack)
            {
                running = _stack.LastOrDefault(a => a.GetType() == type);
            }
            var clearTop = (intent.Flags & ActivityFlags.ClearTop) != 0 || attribute.LaunchMode == LaunchMode.SingleTask || attribute.LaunchMode == LaunchMode.SingleInstance;
            if (running != null && clearTop)
            {
                FinishAbove(running);
                if (singleTop)
                {
                    DeliverNewIntent(running, intent);
                    return;
                }

                // A standard activity under ClearTop is finished and started anew.
                lock (_stack)
                {
                    _stack.Remove(running);
                }
                running.IsFinishing = true;
                Bring(running, Level.None);
            }

            var top = TopActivity;
            if (top != null && top.GetType() == type && singleTop)
            {
                DeliverNewIntent(top, intent);
                return;
            }

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            if (top != null)
            {
                Bring(top, Level.Started);
            }
            lock (_stack)
            {
                _stack.Add(activity);
            }
            Bring(activity, Level.Resumed);

            if (top != null)
            {
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    lock (_stack)
                    {
                        _stack.Remove(top);
                    }
                    top.IsFinishing = true;
                    Bring(top, Level.None);
                }
                else
                {
                    Bring(top, Level.Created);
                }
            }
        }

        static void FinishAbove(Activity activity)
        {
            while (true)
            {
                Activity above;
                lock (_stack)
                {
                    above = _stack.Last();
                    if (above == activity)
                    {
                        return;
                    }
                    _stack.Remove(above);
                }
                above.IsFinishing = true;
                Bring(above, Level.None);
            }
        }

        static void DeliverNewIntent(Activity activity, Intent intent)
        {
            if (activity.State == Level.Resumed)
            {
                Bring(activity, Level.Started);
            }
            activity.PerformNewIntent(intent);
            Bring(activity, Level.Resumed);
        }

        /// <summary>
        /// Lifecycle levels: None (not yet created, or destroyed), Created (stopped),
        /// Started (paused), Resumed.
        /// </summary>
        internal enum Level
        {
            None,
            Created,
            Started,
            Resumed,
        }

        /// <summary>
        /// Moves an activity up or down its lifecycle one step at a time, calling each callback in
        /// Android's order. A destroyed activity stays destroyed.
        /// </summary>
        static void Bring(Activity activity, Level target)
        {
            while (!activity.IsDestroyed && activity.State < target)
            {
                switch (activity.State)
                {
                    case Level.None: activity.PerformCreate(null); break;
                    case Level.Created: activity.PerformStart(); break;
                    case Level.Started: activity.PerformResume(); break;
                }
                activity.State++;
            }

            while (!activity.IsDestroyed && activity.State > target)
            {
                switch (activity.State)
                {
                    case Level.Resumed: activity.PerformPause(); break;
                    case Level.Started: activity.PerformStop(); break;
                    case Level.Created: activity.PerformDestroy(); activity.IsDestroyed = true; break;
                }
                activity.State--;
            }
        }

        #endregion

        #region Notifications and messages

        /// <summary>
        /// Taps a notification: its content intent is sent (queued for the main thread), and an
        /// auto-cancel notification is removed.
        /// </summary>
        public static void OpenNotification(PostedNotification posted)
        {
            if (posted.Notification.AutoCancel)
            {
                NotificationManager.Cancel(posted.Tag, posted.Id);
            }
            posted.Notification.ContentIntent?.Send();
        }

        /// <summary>
        /// Delivers a Firebase data message to the app's messaging service (the service that
        /// declares the messaging event in its intent filter), on the calling thread.
        /// </summary>
        public static void DeliverFirebaseMessage(IDictionary<string, string> data, string from = null)
        {
            RunMessagingService(service => service.OnMessageReceived(new RemoteMessage(from, data)));
        }

        /// <summary>
        /// Tells the app's messaging service about a new Firebase token, on the calling thread.
        /// </summary>
        internal static void DeliverNewToken(string token)
        {
            RunMessagingService(service => service.OnNewToken(token));
        }

        static void RunMessagingService(Action<FirebaseMessagingService> deliver)
        {
            var type = FindAppTypes(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent))).FirstOrDefault();
            if (type == null)
            {
                Android.Util.Log.Warn("FirebaseMessaging", "No service handles " + MessagingEvent);
                return;
            }

            var service = (FirebaseMessagingService)Activator.CreateInstance(type);
            service.OnCreate();
            try
            {
                deliver(service);
            }
            finally
            {
                service.OnDestroy();
            }
        }

        /// <summary>
        /// The app's types that match; the app is the launcher's assembly, or any loaded one
        /// before an activity was started.
        /// </summary>
        static IEnumerable<Type> FindAppTypes(Func<Type, bool> match)
        {
            var assemblies = AppAssembly != null
                ? new[] { AppAssembly }
                : AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types.Where(t => !t.IsAbstract && match(t)))
                {
                    yield return type;
                }
            }
        }

        #endregion

        #region Device storage

        /// <summary>
        /// A value the device keeps in a file of the app's data folder, made once by create().
        /// </summary>
        internal static string GetOrCreateStored(string fileName, Func<string> create)
        {
            var path = Path.Combine(DataFolder, fileName);
            lock (_stack)
            {
                if (File.Exists(path))
                {
                    return File.ReadAllText(path).Trim();
                }
                var value = create();
                Directory.CreateDirectory(DataFolder);
                File.WriteAllText(path, value);
                return value;
            }
        }

        #endregion

        #region Reset

        /// <summary>
        /// Closes every activity (destroying it), and clears the notifications, channels and
        /// pending intents: a device after a restart of the app. The queue is not pumped.
        /// </summary>
        public static void Reset()
        {
            List<Activity> running;
            lock (_stack)
            {
                running = _stack.ToList();
                _stack.Clear();
            }
            running.Reverse();
            foreach (var activity in running)
            {
                activity.IsFinishing = true;
                Bring(activity, Level.None);
            }
            NotificationManager.Clear();
            PendingIntent.Clear();
            AppAssembly = null;
        }

        #endregion
    }
}
