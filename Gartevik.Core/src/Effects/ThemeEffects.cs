/*
 * Defines an attached bindable property, Circle, that adds or removes a CircleEffect on a view
 * whenever its value changes. The generic change handler works for any effect type with a
 * parameterless constructor and any property type.
 */
using System.Linq;
using Xamarin.Forms;

namespace Gartevik.Core.Effects
{
    public static class ThemeEffects
    {
        public static readonly BindableProperty CircleProperty =
            BindableProperty.CreateAttached("Circle", typeof(bool), typeof(ThemeEffects), false, propertyChanged: OnChanged<CircleEffect, bool>);


        public static bool GetCircle(BindableObject view)
        {
            return (bool)view.GetValue(CircleProperty);
        }

        public static void SetCircle(BindableObject view, bool circle)
        {
            view.SetValue(CircleProperty, circle);
        }
        
        static void OnChanged<TEffect, TProp>(BindableObject bindable, object oldValue, object newValue)
            where TEffect : Effect, new()
        {
            // Bindables that are not Views are ignored.
            if ((bindable as View) is Element element == false)
                return;

            // The property's default value (false for Circle) removes the first effect of that
            // type. Any other value adds a new instance.
            if (newValue.Equals(default(TProp)))
            {
                var existing = element.Effects.FirstOrDefault(e => e is TEffect);
                if (existing != null)
                    element.Effects.Remove(existing);
            }
            else
            {
                element.Effects.Add(new TEffect());
            }
        }

        class CircleEffect : RoutingEffect
        {
            public CircleEffect() : base("eShopOnContainers.CircleEffect")
            {
            }
        }
    }
}
