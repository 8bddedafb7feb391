/*
 * Builds a page from its compiled XAML, hides the Shell navigation and tab bars for it, and passes
 * any construction error to the shared exception handler.
 */
using System;
using Gartevik.Core.Exceptions;
using Gartevik.Controls.Converters;
using Xamarin.Forms;
using Gartevik.Core.Base;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ProBookingItemView : ContentPageBase
    {
        public ProBookingItemView()
        {
            try
            {
                InitializeComponent();

                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the page is still created even if
                // InitializeComponent failed.
                ExceptionHandler.HandleException(ex);
            }
        }

    }
}
