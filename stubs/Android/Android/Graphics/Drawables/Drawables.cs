// Stand-in for Android.Graphics.Drawables (Drawable, ColorDrawable, GradientDrawable) of
// Mono.Android: a view's background, keeping what it was given to draw.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    /// <summary>
    /// A plain colour.
    /// </summary>
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    /// <summary>
    /// A filled shape with rounded corners and a border.
    /// </summary>
    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }
        public float CornerRadius { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }

        public void SetColor(Color color)
        {
            Color = color;
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }
}
