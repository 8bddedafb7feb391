// Stand-in for Android.App.PendingIntent and PendingIntentFlags of Mono.Android: an intent kept by
// the system to start an activity later (when a notification is tapped).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        /// <summary>
        /// An existing pending intent of the same request keeps its identity and takes the new extras.
        /// </summary>
        UpdateCurrent = 0x08000000,
        /// <summary>
        /// The intent can't be changed by whoever sends it.
        /// </summary>
        Immutable = 0x04000000,
    }

    /// <summary>
    /// An intent the system sends on the app's behalf.
    /// </summary>
    public class PendingIntent : Java.Lang.Object
    {
        static readonly Dictionary<(Type, int), PendingIntent> _issued = new Dictionary<(Type, int), PendingIntent>();

        PendingIntent(Intent intent, int requestCode, PendingIntentFlags flags)
        {
            Intent = intent;
            RequestCode = requestCode;
            Flags = flags;
        }

        /// <summary>
        /// The intent that is sent.
        /// </summary>
        public Intent Intent { get; }

        public int RequestCode { get; }

        public PendingIntentFlags Flags { get; }

        /// <summary>
        /// A pending intent that starts the intent's activity. The same activity and request code
        /// give the same pending intent; with UpdateCurrent it takes the new extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (_issued)
            {
                var key = (intent.ComponentType, requestCode);
                if (_issued.TryGetValue(key, out var existing))
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                    {
                        existing.Intent.ReplaceExtras(intent);
                    }
                    return existing;
                }

                var pending = new PendingIntent(new Intent(intent), requestCode, flags);
                _issued[key] = pending;
                return pending;
            }
        }

        /// <summary>
        /// Starts the activity.
        /// </summary>
        public void Send()
        {
            ActivityHost.StartActivity(new Intent(Intent));
        }

        internal static void Clear()
        {
            lock (_issued)
            {
                _issued.Clear();
            }
        }
    }
}
