// Stand-in for Android.Content.Context, ContextWrapper and ContentResolver of Mono.Android: what an
// activity, a service and the application reach through their context on this headless device.
using Android.App;
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>
    /// An app component's view of the device: system services, resources, starting activities.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        /// <summary>
        /// Name of the notification system service.
        /// </summary>
        public const string NotificationService = "notification";

        /// <summary>
        /// The app's resources.
        /// </summary>
        public virtual Resources Resources => ActivityHost.Resources;

        /// <summary>
        /// The device's content resolver.
        /// </summary>
        public virtual ContentResolver ContentResolver => ActivityHost.ContentResolver;

        /// <summary>
        /// The context of the whole app.
        /// </summary>
        public virtual Context ApplicationContext => Android.App.Application.Context;

        /// <summary>
        /// A system service by name ("notification"); null for a service this device has not.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService:
                    return ActivityHost.NotificationManager;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The colour resource with this id, as an ARGB value.
        /// </summary>
        public int GetColor(int id)
        {
            return Resources.GetColor(id);
        }

        /// <summary>
        /// Starts the activity the intent names (on the main thread, after the caller returns).
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            ActivityHost.StartActivity(intent);
        }
    }

    /// <summary>
    /// A context that is an app component (application, activity, service).
    /// </summary>
    public class ContextWrapper : Context
    {
    }

    /// <summary>
    /// Access to the device's content providers (settings).
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
    }
}
