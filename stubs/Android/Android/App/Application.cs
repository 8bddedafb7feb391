// Stand-in for Android.App.Application of Mono.Android: the app's process-wide context.
using Android.Content;

namespace Android.App
{
    /// <summary>
    /// The running app.
    /// </summary>
    public class Application : ContextWrapper
    {
        static Application _current;

        /// <summary>
        /// The context of the whole app.
        /// </summary>
        public static Context Context => _current ?? (_current = new Application());
    }
}
