namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Modules a licence may include; the shell shows the booking, food and beverage and news
    /// tabs for those the server lists.
    /// </summary>
    public enum SystemModule
    {
        Booking = 1,
        FB = 2,
        News = 3
    }
}
