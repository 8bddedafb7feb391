// Stand-in for Android.Content.Intent and ActivityFlags of Mono.Android: an intent names the
// activity to start and carries string extras and flags.
using System;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// How an activity is started.
    /// </summary>
    [Flags]
    public enum ActivityFlags
    {
        /// <summary>
        /// Activities above a running instance of the target are finished, and the instance gets
        /// the intent.
        /// </summary>
        ClearTop = 0x04000000,
        /// <summary>
        /// A target already on top gets the intent instead of a new instance.
        /// </summary>
        SingleTop = 0x20000000,
        /// <summary>
        /// The activity starts in a new task.
        /// </summary>
        NewTask = 0x10000000,
    }

    /// <summary>
    /// A request to start an activity of this app.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        readonly Bundle _extras = new Bundle();

        /// <summary>
        /// An intent that starts the activity class <paramref name="type"/>.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        /// <summary>
        /// A copy of another intent.
        /// </summary>
        public Intent(Intent original)
        {
            ComponentType = original.ComponentType;
            Flags = original.Flags;
            _extras.PutAll(original._extras);
        }

        /// <summary>
        /// The activity class to start.
        /// </summary>
        public Type ComponentType { get; }

        /// <summary>
        /// The start flags.
        /// </summary>
        public ActivityFlags Flags { get; set; }

        /// <summary>
        /// A copy of the extras; null when there are none.
        /// </summary>
        public Bundle Extras => _extras.IsEmpty ? null : new Bundle(_extras);

        public Intent PutExtra(string name, string value)
        {
            _extras.PutString(name, value);
            return this;
        }

        /// <summary>
        /// The string extra of that name, or null.
        /// </summary>
        public string GetStringExtra(string name)
        {
            return _extras.GetString(name);
        }

        public bool HasExtra(string name)
        {
            return _extras.ContainsKey(name);
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        internal void ReplaceExtras(Intent other)
        {
            _extras.Clear();
            _extras.PutAll(other._extras);
        }
    }
}
