/*
 * Loads this page's compiled XAML and hides its Shell navigation bar, passing any failure during
 * construction to ExceptionHandler.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrowseView : ContentPageBase
    {
        public BrowseView()
        {
            try
            {
                InitializeComponent();
                Shell.SetNavBarIsVisible(this, false);
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the page is still constructed even when XAML
                // loading fails.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
