/*
 * Wraps a list of calendar cells in a bindable object, and notifies listeners only when the whole
 * CalendarDays list is replaced.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Gartevik.Controls
{
    public class CustomCalendarMonth : INotifyPropertyChanged
    {
        private List<CustomCalendarButton> _calendarDays = new List<CustomCalendarButton>();
        /// <summary>
        /// Adding or removing items in the current list raises nothing, because List&lt;T&gt; has
        /// no change events. To refresh bindings, assign a new list.
        /// </summary>
        public List<CustomCalendarButton> CalendarDays 
        { 
            get => _calendarDays;
            set
            {
                _calendarDays = value;
                OnPropertyChanged(nameof(CalendarDays));
            } 
        }
        /// <summary>
        /// Year and Month are plain properties that the constructor never sets, so they stay 0
        /// until something assigns them.
        /// </summary>
        public int Year { get; set; }
        public int Month { get; set; }

        public CustomCalendarMonth(List<CustomCalendarButton> calendarDays)
        {
            CalendarDays = calendarDays;
        }

        #region EVENTS

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
