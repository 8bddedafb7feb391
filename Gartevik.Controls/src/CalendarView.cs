namespace Gartevik.Controls
{
    /// <summary>
    /// How a calendar shows its dates: the agenda list, a strip of days, a month grid, or the
    /// hour slots of a day. CalendarDay and CalendarMonth are the view models' names for Day and
    /// Month.
    /// </summary>
    public enum CalendarView
    {
        Agenda = 0,
        Day = 1,
        Month = 2,
        Hour = 3,
        CalendarDay = Day,
        CalendarMonth = Month
    }
}
