using Gartevik.Models;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// The booking being made, its item and the session (event) tapped on the new booking page.
    /// </summary>
    public class BookingSessionSummaryPopupViewModelParameter
    {
        public Booking Booking { get; set; }
        public BookingItem BookingItem { get; set; }
        public Event SelectedEvent { get; set; }
    }
}
