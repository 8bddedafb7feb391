/*
 * Navigation data for BookingPaymentViewModel: the booking, plus a flag requesting immediate
 * payment.
 */
using Gartevik.Models;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class BookingPaymentViewModelParameter
    {
        public Booking Booking { get; set; }

        public bool NavigateToPayment { get; set; }
    }
}
