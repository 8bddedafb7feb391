namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// The back office's names for booking status IDs of SystemBookingStatus; an accepted booking
    /// is an upcoming one.
    /// </summary>
    public enum SystemBookingStatusEnum
    {
        Accepted = SystemBookingStatus.Upcoming,
        Pending = SystemBookingStatus.Pending
    }
}
