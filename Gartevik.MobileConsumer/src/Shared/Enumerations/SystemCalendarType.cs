namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Calendar a booking item is shown with, cast from BookingItem.SystemCalendarTypeID; the IDs
    /// are the DefaultSystemCalendarTypeID values of SystemDurationPatternService (1 hourly,
    /// 2 daily and nightly, 3 session).
    /// </summary>
    public enum SystemCalendarType
    {
        /// <summary>
        /// Hour calendar of one day.
        /// </summary>
        Calendar = 1,

        /// <summary>
        /// Month calendar for picking dates and ranges.
        /// </summary>
        Comprehensive = 2,

        /// <summary>
        /// List of the day's sessions.
        /// </summary>
        List = 3,

        /// <summary>
        /// Booked against a membership's credit, without a calendar step.
        /// </summary>
        MembershipCredit = 4,

        /// <summary>
        /// Default of a new booking item: the calendar of the first pattern (hourly).
        /// </summary>
        Primary = Calendar
    }
}
