// Stand-in for the Xamarin.CommunityToolkit package (not served here): only the members Gartevik uses.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    /// <summary>
    /// Fluent helpers for building views in C#: each sets something on the object and returns it,
    /// so calls can be chained inside an object initializer.
    /// </summary>
    public static class BindableObjectExtensions
    {
        /// <summary>
        /// Binds <paramref name="targetProperty"/> to <paramref name="path"/> of the binding
        /// context, or of <paramref name="source"/> when one is given.
        /// </summary>
        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path = ".", IValueConverter converter = null, object source = null)
            where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, converter: converter, source: source));
            return bindable;
        }

        /// <summary>
        /// Sets <paramref name="property"/> from the resource <paramref name="key"/>, following
        /// the resource when it changes (e.g. a theme switch).
        /// </summary>
        public static TElement DynamicResource<TElement>(this TElement element, BindableProperty property, string key)
            where TElement : Element
        {
            element.SetDynamicResource(property, key);
            return element;
        }

        /// <summary>
        /// Puts the view in Grid row <paramref name="row"/>.
        /// </summary>
        public static TBindable Row<TBindable>(this TBindable bindable, int row)
            where TBindable : BindableObject
        {
            Grid.SetRow(bindable, row);
            return bindable;
        }
    }
}
