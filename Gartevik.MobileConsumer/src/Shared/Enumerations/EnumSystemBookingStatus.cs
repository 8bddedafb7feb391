namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// A booking status ID of SystemBookingStatus, as the time-off check names it; a confirmed
    /// booking is an upcoming one.
    /// </summary>
    public enum EnumSystemBookingStatus
    {
        BookingConfirmed = SystemBookingStatus.Upcoming
    }
}
