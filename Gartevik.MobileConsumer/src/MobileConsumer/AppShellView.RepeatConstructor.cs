/*
 * Constructs the shell view by running InitializeComponent, which loads the XAML markup compiled
 * at build time because of the XamlCompilation attribute.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Gartevik.Core.Base;

using Gartevik.MobileConsumer.Views;

using Gartevik.Core.Extensions;

namespace Gartevik.MobileConsumer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShellView : BaseShell
    {

        public AppShellView()
        {
            InitializeComponent();
        }


    }
}
