/*
 * Builds a page that loads its compiled markup and hides the Shell navigation and tab bars,
 * passing any setup exception to a shared handler.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Core.Extensions;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProTimeOffView : ContentPageBase
    {
        public ProTimeOffView()
        {
            try
            {
                InitializeComponent();
                SetValue(Shell.NavBarIsVisibleProperty, false);
                SetValue(Shell.TabBarIsVisibleProperty, false);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so construction still returns a page even if
                // loading the markup or hiding the bars failed.
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
