/*
 * Groups a month's calendar cells by copying the given buttons into itself, then takes Year, Month
 * and Title from the first non-blank cell.
 */
using System.Collections.Generic;
using System.Linq;

namespace Gartevik.Controls
{
    public class CustomCalendarGroup : List<CustomCalendarButton>
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// At least one non-blank button is needed, because its Date supplies all three values. The
        /// title is the abbreviated month name followed by the four-digit year.
        /// </summary>
        public CustomCalendarGroup(List<CustomCalendarButton> calendarButtons) : base(calendarButtons)
        {
            var firstDay = calendarButtons.Where(x => !x.IsBlank).FirstOrDefault();
            Year = firstDay.Date.Year;
            Month = firstDay.Date.Month;
            Title = firstDay.Date.ToString("MMM yyyy");
        }
    }
}
