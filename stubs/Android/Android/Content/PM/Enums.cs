// Stand-in for Android.Content.PM's ScreenOrientation and LaunchMode of Mono.Android: how an
// activity is shown and started, as its [Activity] attribute declares.
namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public enum LaunchMode
    {
        /// <summary>
        /// Each start makes a new instance.
        /// </summary>
        Multiple = 0,
        /// <summary>
        /// An instance already on top gets the intent (OnNewIntent).
        /// </summary>
        SingleTop = 1,
        /// <summary>
        /// One instance; a start brings it up and gives it the intent.
        /// </summary>
        SingleTask = 2,
        /// <summary>
        /// One instance, alone in its task.
        /// </summary>
        SingleInstance = 3,
    }
}
