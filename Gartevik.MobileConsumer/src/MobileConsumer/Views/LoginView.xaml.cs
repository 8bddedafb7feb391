/*
 * Builds the login page from its compiled XAML and hides the navigation bar, passing any exception
 * raised during construction to the shared exception handler.
 */
using Gartevik.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPageBase
    {
        public LoginView()
        {
            try
            {
                InitializeComponent();
                // Skipped whenever InitializeComponent throws.
                NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (System.Exception ex)
            {
                Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }
    }
}
