/*
 * Builds the welcome page from its compiled XAML and hides the navigation bar, passing any
 * construction failure to the shared exception handler so the constructor never throws.
 */
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    /// <summary>
    /// Starting page of the application
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeView : ContentPageBase
    {
        #region Constructor

        public WelcomeView()
        {
            try
            {
                InitializeComponent();
                // This attached property is read by an enclosing NavigationPage and hides the bar
                // for this page only.
                NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        #endregion Constructor
    }
}
