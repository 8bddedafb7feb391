// Stand-in for Android.App.Service of Mono.Android: a component without a screen, created by the
// device when something is delivered to it.
using Android.Content;

namespace Android.App
{
    /// <summary>
    /// A background component of the app.
    /// </summary>
    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
