/*
 * Groups a booking, one of its booking items and an occurrence price type into one settable object
 * with no logic of its own.
 */
using Gartevik.Core.Base;
using Gartevik.Core.Helpers;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class NewBookingPopupViewModelParameter
    {
        public Booking Booking { set; get; }
        public BookingItem BookingItem { set; get; }
        public OccurrencePriceType OccurrencePriceType { set; get; }
    }
}
