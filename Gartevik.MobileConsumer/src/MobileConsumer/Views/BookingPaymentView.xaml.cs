/*
 * Sets up the booking payment page, giving its payment method layout a code-built item template
 * and passing setup errors to the shared handler.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingPaymentView : ContentPageBase
    {
        public BookingPaymentView()
        {
            try
            {
                InitializeComponent();

                // The payment method tiles are built in code (BookingPaymentView.PaymentMethodTemplate).
                BindableLayout.SetItemTemplate(layoutPaymentMethods, CreatePaymentMethodTemplate());
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown, so the page is still constructed even if setup
                // fails partway.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
