using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingSessionSummaryPopupView : PopupPageBase
    {
        /// <summary>
        /// Summary of the session tapped on the new booking page; the view model is wired by the
        /// locator.
        /// </summary>
        public BookingSessionSummaryPopupView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
