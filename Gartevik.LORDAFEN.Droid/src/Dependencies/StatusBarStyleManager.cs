/*
 * Recolors the status bar of the current activity's window. Each public method does nothing below
 * API 23 (M), and otherwise queues its work on the main thread. There, GetCurrentWindow first
 * prepares the window so a bar color can take effect, and then the icon style and color are set. A
 * SystemUiVisibility of 0 clears LightStatusBar so icons draw light, and setting LightStatusBar
 * makes them dark for pale backgrounds.
 */
using Plugin.CurrentActivity;
using Gartevik.Core.Services;
using Xamarin.Forms;

namespace Gartevik.LORDAFEN.Droid.Dependencies
{
    public class StatusBarStyleManager : IStatusBarStyleManager
    {
        /// <summary>
        /// Color.ParseColor throws for text it cannot parse, and that throw happens later inside
        /// the main-thread callback, not in this call.
        /// </summary>
        public void SetColoredStatusBar(string hexColor)
        {
            //Android 6.0 version API23+
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var window = this.GetCurrentWindow();
                    window.DecorView.SystemUiVisibility = 0;
                    window.SetStatusBarColor(Android.Graphics.Color.ParseColor(hexColor));
                });
            }
        }

        public void SetWhiteStatusBar()
        {
            //Android 6.0 version API23+
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
            {
                /// <remarks>
                /// Black text and icons on the top status bar
                /// </remarks>

                Device.BeginInvokeOnMainThread(() =>
                {
                    var window = this.GetCurrentWindow();
                    // The cast is needed because SystemUiVisibility is typed as
                    // StatusBarVisibility, while the light-icon flag is defined in SystemUiFlags.
                    window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)Android.Views.SystemUiFlags.LightStatusBar;
                    window.SetStatusBarColor(Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid(Color.White));
                });
            }
        }

        public void SetDarkTheme()
        {
            //Android 6.0 version API23+
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var window = this.GetCurrentWindow();
                    window.DecorView.SystemUiVisibility = 0;
                    // Same pattern as SetColoredStatusBar, but with a fixed DarkCyan color and
                    // light icons.
                    window.SetStatusBarColor(Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid(Color.DarkCyan));
                });
            }
        }

        public void SetLightTheme()
        {
            //Android 6.0 version API23+
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
            {
                /// <remarks>
                /// Black text and icons on the top status bar
                /// </remarks>

                Device.BeginInvokeOnMainThread(() =>
                {
                    var window = this.GetCurrentWindow();
                    window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)Android.Views.SystemUiFlags.LightStatusBar;
                    // Same pattern as SetWhiteStatusBar, with dark icons on a LightGreen bar.
                    window.SetStatusBarColor(Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid(Color.LightGreen));
                });
            }
        }

        private Android.Views.Window GetCurrentWindow()
        {
            // Reads the activity tracked by CrossCurrentActivity, so this only works while an
            // activity is current.
            var window = CrossCurrentActivity.Current.Activity.Window;
            // This must come first because a status bar that is still translucent ignores the
            // color set through SetStatusBarColor.
            window.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);

            // Let the window draw the background of the system bars itself,
            // so the status bar color can be set.
            window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);

            return window;
        }

    }
}
