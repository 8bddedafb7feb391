using System;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// One opening period of a weekday (business hours of an outlet or opening hours of a
    /// service). WeeklyDayOfWeek follows System.DayOfWeek, with Sunday stored as 7; a day can have
    /// several periods, and the first one carries IsFirstOccurenceOfWeekDay.
    /// </summary>
    public class Occurrence : BaseModel
    {
        public int WeeklyDayOfWeek { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public bool IsClosed { get; set; }
        public bool IsFirstOccurenceOfWeekDay { get; set; }
    }
}
