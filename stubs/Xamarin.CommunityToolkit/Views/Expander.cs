// Stand-in for the Xamarin.CommunityToolkit package (not served here): only the members Gartevik uses.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// A <see cref="Header"/> that is always shown and a <see cref="Content"/> shown below it only
    /// while <see cref="IsExpanded"/> is true. Tapping the header expands or collapses it.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Expander : StackLayout
    {
        #region Bindable Properties

        /// <summary>Bindable property of <see cref="Header"/>.</summary>
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable)._headerHost.Content = (View)newValue);

        /// <summary>Bindable property of <see cref="Content"/>.</summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null,
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnContentChanged((View)oldValue, (View)newValue));

        /// <summary>Bindable property of <see cref="IsExpanded"/>.</summary>
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).UpdateContentVisibility());

        /// <summary>Bindable property of <see cref="ForceUpdateSizeCommand"/>.</summary>
        public static readonly BindableProperty ForceUpdateSizeCommandProperty = BindableProperty.Create(nameof(ForceUpdateSizeCommand), typeof(ICommand), typeof(Expander), null, BindingMode.OneWayToSource,
            defaultValueCreator: bindable => new Command(((Expander)bindable).ForceUpdateSize));

        #endregion

        #region Private Members

        private readonly ContentView _headerHost;

        #endregion

        #region Public Properties

        /// <summary>The view that is always shown; tapping it toggles <see cref="IsExpanded"/>.</summary>
        public View Header
        {
            get { return (View)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>The view shown below the header while expanded.</summary>
        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>Whether <see cref="Content"/> is shown (two-way by default).</summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// A command that runs <see cref="ForceUpdateSize"/>. It is handed to the binding source
        /// (one-way to source), so a view model can have the expander re-measured after it
        /// changes the content.
        /// </summary>
        public ICommand ForceUpdateSizeCommand
        {
            get { return (ICommand)GetValue(ForceUpdateSizeCommandProperty); }
            set { SetValue(ForceUpdateSizeCommandProperty, value); }
        }

        #endregion

        /// <summary>
        /// Stacks the header above the (collapsed) content.
        /// </summary>
        public Expander()
        {
            Spacing = 0;

            _headerHost = new ContentView();
            var headerTap = new TapGestureRecognizer();
            headerTap.Tapped += (sender, e) => IsExpanded = !IsExpanded;
            _headerHost.GestureRecognizers.Add(headerTap);

            Children.Add(_headerHost);
        }

        /// <summary>
        /// Measures the expander and its content again, e.g. after items were added to or removed
        /// from the content, so the page makes room for its new height.
        /// </summary>
        public void ForceUpdateSize()
        {
            (Content as Layout)?.ForceLayout();
            InvalidateMeasure();
            ForceLayout();
        }

        /// <summary>
        /// Puts the new content below the header in place of the old one.
        /// </summary>
        private void OnContentChanged(View oldContent, View newContent)
        {
            if (oldContent != null)
                Children.Remove(oldContent);

            if (newContent != null)
            {
                Children.Add(newContent);
                UpdateContentVisibility();
            }
        }

        /// <summary>
        /// Shows the content while expanded and hides it while collapsed.
        /// </summary>
        private void UpdateContentVisibility()
        {
            if (Content != null)
                Content.IsVisible = IsExpanded;

            ForceUpdateSize();
        }
    }
}
