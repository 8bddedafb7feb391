// Stand-in for the Xamarin.Forms.PancakeView package (not served here): only the members Gartevik uses.
using Xamarin.Forms;

namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// The border line of a <see cref="PancakeView"/>.
    /// </summary>
    public class Border
    {
        /// <summary>Colour of the line.</summary>
        public Color Color { get; set; } = Color.Default;

        /// <summary>Width of the line in device-independent units.</summary>
        public double Thickness { get; set; }
    }
}
