// Stand-in for the Xamarin.CommunityToolkit package (not served here): only the members Gartevik uses.
namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// Start-up entry of the toolkit.
    /// </summary>
    public static class XCT
    {
        /// <summary>
        /// Called once by the app so that it keeps a compile-time reference to the toolkit (and
        /// the assembly that holds the XAML types is loaded). Nothing else needs setting up.
        /// </summary>
        public static void Init()
        {
        }
    }
}
