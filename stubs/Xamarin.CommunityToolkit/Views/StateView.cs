// Stand-in for the Xamarin.CommunityToolkit package (not served here): only the members Gartevik uses.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// The views a layout shows, in place of its own children, while its
    /// <see cref="StateLayout"/> CurrentState is <see cref="StateKey"/>.
    /// </summary>
    public class StateView : StackLayout
    {
        /// <summary>Bindable property of <see cref="StateKey"/>.</summary>
        public static readonly BindableProperty StateKeyProperty = BindableProperty.Create(nameof(StateKey), typeof(LayoutState), typeof(StateView), LayoutState.None);

        /// <summary>The state in which this view is shown.</summary>
        public LayoutState StateKey
        {
            get { return (LayoutState)GetValue(StateKeyProperty); }
            set { SetValue(StateKeyProperty, value); }
        }
    }
}
