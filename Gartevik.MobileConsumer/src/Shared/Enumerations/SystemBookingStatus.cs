namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Status of a booking, cast from Booking.SystemBookingStatusID. A new event is stored with
    /// status 1, and the booking history highlights status 6, the one that asks for payment.
    /// </summary>
    public enum SystemBookingStatus
    {
        Upcoming = 1,
        Pending = 2,
        Cancelled = 3,
        Completed = 4,
        Expired = 5,
        AwaitingPayment = 6
    }
}
