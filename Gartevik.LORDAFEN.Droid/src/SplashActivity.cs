using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;

namespace Gartevik.LORDAFEN.Droid
{
    /// <summary>
    /// NoHistory keeps this splash out of the back stack, so Back from the main activity does not
    /// return to it. It is the launcher entry point and only forwards to MainActivity.
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    public class SplashActivity : AppCompatActivity

    {
        /// <summary> Called when the activity is created.
        /// Invokes the main activity
        /// </summary>
        /// <param name="bundle">The saved instance state.</param>
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            InvokeMainActivity();
        }

        /// <summary>
        /// Invokes the main activity
        /// </summary>
        private void InvokeMainActivity()
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
        }

    }
}
