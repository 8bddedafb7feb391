/*
 * Adds corner radius, border width, border colour and padding to the date picker as bindable
 * properties, so styles, XAML and bindings can set them. Each wrapper reads and writes the value
 * through GetValue and SetValue.
 */
using Xamarin.Forms;

namespace Gartevik.Controls
{
    /// <summary>
    /// Date picker with a rounded, bordered background and inner padding, drawn by the platform
    /// renderer.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
        /// <summary>
        /// This defaults to 0, as does BorderThickness, and BorderColor defaults to transparent, so
        /// the picker has no rounding or border width until they are set.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CustomDatePicker), 0d);

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(CustomDatePicker), 0d);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomDatePicker), Color.Transparent);

        /// <summary>
        /// Unlike the other three, padding has a non-zero default: 5 units on each of the four
        /// sides.
        /// </summary>
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(CustomDatePicker), new Thickness(5));

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }
    }
}
