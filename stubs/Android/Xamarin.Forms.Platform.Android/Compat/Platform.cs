// Stand-in for the Platform class of the Xamarin.Forms Android platform: it creates the renderer
// registered (with [assembly: ExportRenderer]) for each element that joins the running app's pages,
// and shows the pages a NavigationPage pushes and pops (Appearing, Disappearing), as Android does.
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;
using AContext = Android.Content.Context;

namespace Xamarin.Forms.Platform.Android
{
    public static class Platform
    {
        static readonly object _lock = new object();
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> _renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static readonly ConditionalWeakTable<VisualElement, VisualElement> _seen = new ConditionalWeakTable<VisualElement, VisualElement>();
        static bool _registered;

        /// <summary>
        /// Reads the [assembly: ExportRenderer] registrations of the loaded assemblies (once).
        /// </summary>
        internal static void EnsureRegistered()
        {
            lock (_lock)
            {
                if (!_registered)
                {
                    Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
                    _registered = true;
                }
            }
        }

        /// <summary>
        /// Creates the renderer registered for the element's type (or its nearest base type) and
        /// joins it to the element; null when no renderer is registered.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            EnsureRegistered();
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
            if (renderer != null)
            {
                renderer.SetElement(element);
                lock (_lock)
                {
                    _renderers.AddOrUpdate(element, renderer);
                }
            }
            return renderer;
        }

        /// <summary>
        /// The renderer made for the element, or null.
        /// </summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            lock (_lock)
            {
                return _renderers.TryGetValue(element, out var renderer) ? renderer : null;
            }
        }

        /// <summary>
        /// From now on each element that joins the app's pages (main page, modal pages and what is
        /// added to them) gets its renderer.
        /// </summary>
        internal static void Attach(Application application, AContext context)
        {
            EnsureRegistered();
            application.DescendantAdded += (sender, e) => Render(e.Element, context);
            application.ModalPushing += (sender, e) => RenderTree(e.Modal, context);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    RenderTree(application.MainPage, context);
                }
            };
            RenderTree(application.MainPage, context);
        }

        static void RenderTree(Element root, AContext context)
        {
            if (root == null)
            {
                return;
            }
            Render(root, context);
            foreach (var element in root.Descendants())
            {
                Render(element, context);
            }
        }

        static void Render(Element element, AContext context)
        {
            if (!(element is VisualElement visualElement))
            {
                return;
            }

            lock (_lock)
            {
                if (_seen.TryGetValue(visualElement, out _))
                {
                    return;
                }
                _seen.Add(visualElement, visualElement);
            }

            if (GetRenderer(visualElement) == null)
            {
                CreateRendererWithContext(visualElement, context);
            }
            if (element is NavigationPage navigationPage)
            {
                FollowNavigation(navigationPage);
            }
        }

        /// <summary>
        /// A pushed page appears over the one below it; a popped page disappears and the page
        /// under it appears again.
        /// </summary>
        static void FollowNavigation(NavigationPage navigationPage)
        {
            navigationPage.Pushed += (sender, e) =>
            {
                var stack = navigationPage.Navigation.NavigationStack;
                if (stack.Count > 1)
                {
                    stack[stack.Count - 2].SendDisappearing();
                }
                e.Page.SendAppearing();
            };
            navigationPage.Popped += (sender, e) =>
            {
                e.Page.SendDisappearing();
                navigationPage.CurrentPage?.SendAppearing();
            };
            navigationPage.PoppedToRoot += (sender, e) =>
            {
                foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages)
                {
                    page.SendDisappearing();
                }
                navigationPage.CurrentPage?.SendAppearing();
            };
        }
    }
}
