/*
 * Builds the alert detail page from compiled XAML and hides the Shell navigation and tab bars,
 * sending any setup failure to the shared exception handler.
 */
using System;

using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertDetailView : ContentPageBase
    {
        public AlertDetailView()
        {
            try
            {
                InitializeComponent();

                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (Exception e)
            {
                // Because the exception is handled here rather than rethrown, the constructor
                // still returns a page even when setup fails partway.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
