/*
 * Sign-up page code-behind: it loads its compiled XAML and hides the navigation bar, and hands any
 * error during construction to a shared handler instead of throwing.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpView : ContentPageBase
    {
        public SignUpView()
        {
            try
            {
                InitializeComponent();
                // This runs only if InitializeComponent succeeds, so a failure there leaves the
                // navigation bar visible.
                NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
