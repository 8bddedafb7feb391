/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Gartevik.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProTenantOutletView : ContentPageBase
    {
        public ProTenantOutletView()
        {
            // Generated from the XAML, this call builds the page's visual tree.
            InitializeComponent();
        }
    }
}
