// Stand-in for Android.App.Activity of Mono.Android: a screen of the app with its lifecycle, run by
// ActivityHost as Android runs it (create, start, resume, pause, stop, destroy, new intent).
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// A screen of the app.
    /// </summary>
    public class Activity : ContextWrapper
    {
        Window _window;

        /// <summary>
        /// The intent that started the activity.
        /// </summary>
        public Intent Intent { get; set; }

        /// <summary>
        /// The activity's window.
        /// </summary>
        public Window Window => _window ?? (_window = new Window(this));

        /// <summary>
        /// True once Finish was called.
        /// </summary>
        public bool IsFinishing { get; internal set; }

        /// <summary>
        /// True after OnDestroy.
        /// </summary>
        public bool IsDestroyed { get; internal set; }

        internal ActivityHost.Level State { get; set; }

        /// <summary>
        /// Closes the activity; the one below it comes back.
        /// </summary>
        public void Finish()
        {
            ActivityHost.Finish(this);
        }

        /// <summary>
        /// The back key: closes the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// A running activity is started again with a new intent (single top).
        /// </summary>
        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void PerformCreate(Bundle state) => OnCreate(state);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }
}
