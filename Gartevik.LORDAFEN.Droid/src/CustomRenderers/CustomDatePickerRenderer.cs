using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using System.ComponentModel;
using Gartevik.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Gartevik.LORDAFEN.Droid.CustomRenderers
{
    /// <summary>
    /// This custom renderer adds minor XAML attributes to Xamarin's default DatePicker.
    /// </summary>
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        /// <summary> Constructor </summary>
        /// <param name="context">The context.</param>
        public CustomDatePickerRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Null when the element is a plain DatePicker. UpdateBackground then fails on the first
        /// CustomDatePicker property it reads.
        /// </summary>
        public CustomDatePicker ElementV2
        {
            get { return Element as CustomDatePicker; }
        }

        /// <summary>
        /// Creates the native control.
        /// </summary>
        /// <returns>EditText.</returns>
        protected override EditText CreateNativeControl()
        {
            var control = base.CreateNativeControl();
            // Styling is applied while the control is created, before Control is assigned, so the
            // control is passed in explicitly.
            UpdateBackground(control);
            return control;
        }

        /// <summary>
        /// Called when [element property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three properties rebuild the background. A Padding change alone does not
            // reapply padding.
            if (e.PropertyName == CustomDatePicker.CornerRadiusProperty.PropertyName)
            {
                UpdateBackground();
            }
            else if (e.PropertyName == CustomDatePicker.BorderThicknessProperty.PropertyName)
            {
                UpdateBackground();
            }
            else if (e.PropertyName == CustomDatePicker.BorderColorProperty.PropertyName)
            {
                UpdateBackground();
            }
            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// Updates the color of the background.
        /// </summary>
        protected override void UpdateBackgroundColor()
        {
            // Overriding this replaces the default background colour handling with the rounded
            // drawable, so BackgroundColor changes still take effect.
            UpdateBackground();
        }

        /// <summary>
        /// Updates the background.
        /// </summary>
        /// <param name="control">The control.</param>
        protected void UpdateBackground(EditText control)
        {
            if (control == null) return;
            // The whole drawable is rebuilt each time from the current corner radius, border width
            // and colour, and background colour.
            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetColor(Element.BackgroundColor.ToAndroid());
            // Values in device-independent units are converted to pixels for the current screen
            // density.
            gradientDrawable.SetCornerRadius(Context.ToPixels(ElementV2.CornerRadius));
            gradientDrawable.SetStroke((int)Context.ToPixels(ElementV2.BorderThickness), ElementV2.BorderColor.ToAndroid());
            control.SetBackground(gradientDrawable);

            // Setting the drawable background can reset the padding, so padding is applied after
            // SetBackground.
            int top = (int)Context.ToPixels(ElementV2.Padding.Top);
            int bottom = (int)Context.ToPixels(ElementV2.Padding.Bottom);
            int left = (int)Context.ToPixels(ElementV2.Padding.Left);
            int right = (int)Context.ToPixels(ElementV2.Padding.Right);

            control.SetPadding(left, top, right, bottom);
        }

        /// <summary>
        /// Updates the background.
        /// </summary>
        protected void UpdateBackground()
        {
            UpdateBackground(Control);
        }
    }
}
