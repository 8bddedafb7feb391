// Stand-in for the Xamarin.Forms.PancakeView package (not served here): only the members Gartevik uses.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// XAML markup extension that builds a <see cref="Border"/>:
    /// <c>Border="{pc:BorderMarkup Color=Black, Thickness=1}"</c>.
    /// </summary>
    public class BorderMarkup : IMarkupExtension<Border>
    {
        /// <summary>Colour of the line.</summary>
        public Color Color { get; set; } = Color.Default;

        /// <summary>Width of the line in device-independent units.</summary>
        public double Thickness { get; set; }

        /// <summary>Returns the border described by <see cref="Color"/> and <see cref="Thickness"/>.</summary>
        public Border ProvideValue(IServiceProvider serviceProvider)
        {
            return new Border { Color = Color, Thickness = Thickness };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
