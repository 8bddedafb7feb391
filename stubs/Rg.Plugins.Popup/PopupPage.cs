// Stand-in for the Rg.Plugins.Popup package (not served here): PopupPage, the popup stack
// (PopupNavigation) and the INavigation push/pop extensions that Gartevik calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the app's pages. A tap on its background goes to OnBackgroundClicked.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>
        /// When true, a background tap that nothing else handles closes the popup.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>
        /// Called for a tap on the background. Returns true when the tap was handled; the base closes
        /// the popup when CloseWhenBackgroundIsClicked is set.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            if (CloseWhenBackgroundIsClicked)
            {
                PopupNavigation.Instance.RemovePageAsync(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delivers a tap on the background (the screen calls this).
        /// </summary>
        public bool SendBackgroundClick()
        {
            return OnBackgroundClicked();
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    /// <summary>
    /// The stack of open popups, above the app's own navigation.
    /// </summary>
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        event EventHandler PopupStackChanged;
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    /// <summary>
    /// Shows a popup by making it a child of the running Application (so its resources apply) and
    /// sending it Appearing; closing sends Disappearing.
    /// </summary>
    internal class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack.ToList();

        public event EventHandler PopupStackChanged;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            if (_stack.Contains(page))
            {
                throw new InvalidOperationException("The page has been pushed already.");
            }

            if (page.Parent == null && Application.Current != null)
            {
                page.Parent = Application.Current;
            }
            _stack.Add(page);
            ((IPageController)page).SendAppearing();
            PopupStackChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            var page = _stack.LastOrDefault();
            if (page == null)
            {
                throw new IndexOutOfRangeException("No popup page to pop.");
            }
            return RemovePageAsync(page, animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null || !_stack.Remove(page))
            {
                throw new InvalidOperationException("The page is not in the popup stack.");
            }
            ((IPageController)page).SendDisappearing();
            if (page.Parent == Application.Current)
            {
                page.Parent = null;
            }
            PopupStackChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Pages;

    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }
    }
}
