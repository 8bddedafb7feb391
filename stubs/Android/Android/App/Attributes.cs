// Stand-in for the manifest attributes of Mono.Android (ActivityAttribute, ServiceAttribute,
// IntentFilterAttribute): the device reads them to find the launcher, launch modes and services.
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// Declares an activity of the app.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        /// <summary>
        /// The activity the launcher starts.
        /// </summary>
        public bool MainLauncher { get; set; }
        /// <summary>
        /// The activity is finished as soon as another one covers it.
        /// </summary>
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    /// <summary>
    /// Declares a service of the app.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    /// <summary>
    /// The actions a component answers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}
