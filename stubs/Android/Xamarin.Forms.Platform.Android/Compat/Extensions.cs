// Stand-in for ColorExtensions and ContextExtensions of the Xamarin.Forms Android platform:
// Xamarin.Forms colours as Android colours, and density-independent units as pixels.
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The Android colour; the default colour (no colour set) is transparent.
        /// </summary>
        public static AColor ToAndroid(this Color self)
        {
            if (self.IsDefault)
            {
                return AColor.Transparent;
            }
            return new AColor((byte)(255 * self.R), (byte)(255 * self.G), (byte)(255 * self.B), (byte)(255 * self.A));
        }
    }

    public static class ContextExtensions
    {
        /// <summary>
        /// Pixels for a length in density-independent units, at the screen's density.
        /// </summary>
        public static float ToPixels(this AContext self, double dp)
        {
            return (float)(dp * self.Resources.DisplayMetrics.Density);
        }
    }
}
