namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// How a booking item is booked, cast from BookingItem.BookingDurationPatternID. The numbers
    /// are the IDs SystemDurationPatternService lists: 1 Hourly, 2 Daily, 6 Nightly, 7 Session
    /// (3 Weekly, 4 Monthly and 5 Yearly have no name here); the booking screens use several
    /// names for one ID.
    /// </summary>
    public enum SystemDurationPattern
    {
        /// <summary>
        /// Hourly items are booked in time slots and priced per minimum duration.
        /// </summary>
        Hourly = 1,
        HourlyTimeslots = 1,
        NbOfHours = 1,
        Minutes = 1,
        FixedInterval = 1,

        /// <summary>
        /// Daily items are booked as dates picked on the month calendar.
        /// </summary>
        NbOfDays = 2,
        NightlyDates = 2,
        NightBlock = 2,

        /// <summary>
        /// Nightly items are booked as a range of nights.
        /// </summary>
        NbOfNights = 6,
        NightlyRange = 6,
        Night = 6,

        /// <summary>
        /// Session items are booked as one of the events of the chosen date.
        /// </summary>
        EventTimeslot = 7
    }
}
