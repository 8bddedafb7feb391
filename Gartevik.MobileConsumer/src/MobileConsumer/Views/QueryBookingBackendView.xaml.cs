/*
 * Builds a Xamarin.Forms page from its compiled XAML and hides its Shell navigation bar.
 */
using System;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QueryBookingBackendView : Core.Base.ContentPageBase {
		public QueryBookingBackendView () {
			try {
                InitializeComponent();
                Shell.SetNavBarIsVisible(this, false);
            }
            catch (Exception e) {
                // The exception is not rethrown, so the page is still created even when its setup
                // failed.
                ExceptionHandler.HandleException(e);
            }
        }
	}
}
