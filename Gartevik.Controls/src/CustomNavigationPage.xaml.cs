/*
 * Navigation page built from its XAML. While IgnoreLayoutChange is true, size allocations skip the
 * base handling, so the page does not lay itself out again when its size changes.
 */
using Gartevik.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage()
        {
            InitializeComponent();
        }

        public CustomNavigationPage(Page root) : base(root)
        {
            InitializeComponent();
        }

        public bool IgnoreLayoutChange { get; set; }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (!IgnoreLayoutChange)
            {
                base.OnSizeAllocated(width, height);
            }
        }
    }
}
