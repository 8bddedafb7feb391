/*
 * Builds the page from its compiled XAML and hides the Shell navigation and tab bars for it,
 * passing any construction exception to the shared handler.
 */
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProTenantOutletView : Core.Base.ContentPageBase
    {
        public ProTenantOutletView()
        {
            try
            {
                InitializeComponent();

                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (System.Exception e)
            {
                // The exception is not rethrown, so the constructor still returns a page even if
                // loading the XAML or setting the bars failed.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
