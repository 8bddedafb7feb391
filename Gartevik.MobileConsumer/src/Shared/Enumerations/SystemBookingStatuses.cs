namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// A booking status ID of SystemBookingStatus, as the booking popup names it.
    /// </summary>
    public enum SystemBookingStatuses
    {
        AwaitingPayment = SystemBookingStatus.AwaitingPayment
    }
}
