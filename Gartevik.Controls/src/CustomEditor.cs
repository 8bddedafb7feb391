/*
 * Gives the editor the same four styling properties as the entry and the date picker, with the
 * same names, types and defaults. The values are kept as bindable properties so that styles and
 * bindings can set them.
 */
using Xamarin.Forms;

namespace Gartevik.Controls
{
    /// <summary>
    /// Editor with a rounded, bordered background and inner padding, drawn by the platform
    /// renderer. The property names are CustomEntry's, which the renderer compares against.
    /// </summary>
    public class CustomEditor : Editor
    {
        /// <summary>
        /// The owner type registered here is CustomEditor, so these properties are separate from
        /// CustomEntry's even though the names match. A value set on an entry does not reach an
        /// editor.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CustomEditor), 0d);

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(CustomEditor), 0d);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEditor), Color.Transparent);

        /// <summary>
        /// A Thickness built from one number sets all four sides to 5.
        /// </summary>
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(CustomEditor), new Thickness(5));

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
