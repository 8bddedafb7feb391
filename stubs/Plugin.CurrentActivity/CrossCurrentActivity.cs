// Stand-in for the Plugin.CurrentActivity package: only the members Gartevik calls. The app hands
// its activity to Init, and code without a context of its own reaches it through Current.Activity.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// The activity in front.
    /// </summary>
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Activity activity, Bundle bundle);
    }

    /// <summary>
    /// Access to the current activity.
    /// </summary>
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }

        public void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }
}
