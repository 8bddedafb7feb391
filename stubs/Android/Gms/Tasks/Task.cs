// Stand-in for Android.Gms.Tasks (Xamarin.GooglePlayServices.Tasks): the result of an asynchronous
// Play services call, handed to its success listeners on the main thread.
using System;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public class Task : Java.Lang.Object
    {
        readonly Func<Java.Lang.Object> _work;

        internal Task(Func<Java.Lang.Object> work)
        {
            _work = work;
        }

        /// <summary>
        /// Calls the listener with the result once the main thread gets to it.
        /// </summary>
        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            Xamarin.Forms.Forms.MainThread.Post(() => listener.OnSuccess(_work()));
            return this;
        }
    }
}
