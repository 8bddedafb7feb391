using Android.Content;
using Android.Graphics.Drawables;
using System.ComponentModel;
using Gartevik.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Gartevik.LORDAFEN.Droid.CustomRenderers
{
    /// <summary>
    /// This custom renderer adds minor XAML attributes to Xamarin's default Editor.
    /// </summary>
    public class CustomEditorRenderer : EditorRenderer
    {
        /// <summary> Constructor </summary>
        /// <param name="context">The context.</param>
        public CustomEditorRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Null when the element is a plain Editor, and UpdateBackground would then fail.
        /// </summary>
        public CustomEditor ElementV2 { get { return Element as CustomEditor; } }

        /// <summary>
        /// Creates the native control.
        /// </summary>
        /// <returns>FormsEditText.</returns>
        protected override FormsEditText CreateNativeControl()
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
            // These are CustomEntry's bindable properties, so the check matches only if
            // CustomEditor uses the same property names.
            if (e.PropertyName == CustomEntry.CornerRadiusProperty.PropertyName)
            {
                UpdateBackground();
            }
            else if (e.PropertyName == CustomEntry.BorderThicknessProperty.PropertyName)
            {
                UpdateBackground();
            }
            else if (e.PropertyName == CustomEntry.BorderColorProperty.PropertyName)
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
        protected void UpdateBackground(FormsEditText control)
        {
            if (control == null) return;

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
