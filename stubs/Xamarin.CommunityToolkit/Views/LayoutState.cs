// Stand-in for the Xamarin.CommunityToolkit package (not served here): only the members Gartevik uses.
namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// The state a layout shows with <see cref="StateLayout"/>.
    /// </summary>
    public enum LayoutState
    {
        /// <summary>The layout shows its own children.</summary>
        None,

        /// <summary>The layout shows the <see cref="StateView"/> whose StateKey is Loading.</summary>
        Loading
    }
}
