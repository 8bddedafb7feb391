using System.Linq;
using Gartevik.Core.Effects;
using Xamarin.Forms;

namespace Gartevik.Core.Behaviors
{
    /// <summary>
    /// Attached LineColor of an entry: setting it adds the EntryLineColorEffect, through which the
    /// platform draws the entry's underline in that colour.
    /// </summary>
    public static class LineColorBehavior
    {
        public static readonly BindableProperty LineColorProperty =
            BindableProperty.CreateAttached("LineColor", typeof(Color), typeof(LineColorBehavior), Color.Default, propertyChanged: OnLineColorChanged);

        public static Color GetLineColor(BindableObject view)
        {
            return (Color)view.GetValue(LineColorProperty);
        }

        public static void SetLineColor(BindableObject view, Color value)
        {
            view.SetValue(LineColorProperty, value);
        }

        /// <summary>
        /// The effect is added once, on the first colour set on a view.
        /// </summary>
        private static void OnLineColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is View view && !view.Effects.OfType<EntryLineColorEffect>().Any())
            {
                view.Effects.Add(new EntryLineColorEffect());
            }
        }
    }
}
