/*
 * Navigation data pairing a booking with a flag named IsPro.
 */
using Gartevik.Models;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class BookingDetailViewModelParameter
    {
        public Booking Booking { get; set; }

        public bool IsPro { get; set; }
    }
}
