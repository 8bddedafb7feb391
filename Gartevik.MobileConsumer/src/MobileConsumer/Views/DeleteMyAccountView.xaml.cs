/*
 * Code-behind for a compiled XAML page that loads its markup, hides the Shell navigation and tab
 * bars, and passes any exception from these steps to ExceptionHandler.HandleException.
 */
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteMyAccountView : ContentPage
    {
        public DeleteMyAccountView()
        {
            try
            {
                InitializeComponent();
                // Skipped if InitializeComponent throws, because these lines share its try block.
                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
