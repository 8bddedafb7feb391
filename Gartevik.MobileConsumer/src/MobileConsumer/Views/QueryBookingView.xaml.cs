/*
 * Builds the page from compiled XAML and hides its Shell navigation bar, passing any setup
 * exception to the shared handler so construction does not throw.
 */
using System;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

using Gartevik.Core.Exceptions;
using Gartevik.Core.Base;
using Gartevik.Core.Helpers;
using Gartevik.MobileConsumer.Views;

namespace Gartevik.MobileConsumer.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueryBookingView : ContentPageBase
    {
        #region Constructor

        public QueryBookingView() {

            try
            {
                InitializeComponent();

                // Skipped if InitializeComponent throws, leaving the bar visible.
                Shell.SetNavBarIsVisible(this, false);
            }
            catch(Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        #endregion
    }
}
