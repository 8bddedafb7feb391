using System;
using System.Globalization;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models.Base;
using Newtonsoft.Json;

namespace Gartevik.Models
{
    /// <summary>
    /// One opening period of a weekday (business hours of an outlet or opening hours of a
    /// service). WeeklyDayOfWeek follows System.DayOfWeek, with Sunday stored as 7; a day can have
    /// several periods, and the first one carries IsFirstOccurenceOfWeekDay.
    /// </summary>
    public class Occurrence : BaseModel
    {
        private TimeSpan _startTime;
        private TimeSpan _endTime;
        private bool _isClosed;
        private bool _isFirstOccurenceOfWeekDay;

        public int WeeklyDayOfWeek { get; set; }
        public TimeSpan StartTime { get => _startTime; set { _startTime = value; OnPropertyChanged(); } }
        public TimeSpan EndTime { get => _endTime; set { _endTime = value; OnPropertyChanged(); } }
        public bool IsClosed { get => _isClosed; set { _isClosed = value; OnPropertyChanged(); } }

        public bool IsFirstOccurenceOfWeekDay
        {
            get => _isFirstOccurenceOfWeekDay;
            set
            {
                _isFirstOccurenceOfWeekDay = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(WeekDay));
            }
        }

        /// <summary>
        /// The day's name (current culture) on the first period of the day; the day's later
        /// periods show none, so a list reads as one row group per day.
        /// </summary>
        [JsonIgnore]
        public string WeekDay => IsFirstOccurenceOfWeekDay ? DayName : string.Empty;

        private string DayName => CultureInfo.CurrentCulture.DateTimeFormat.GetDayName((DayOfWeek)(WeeklyDayOfWeek % 7));

        /// <summary>
        /// The period as one line of text, e.g. "Monday 08:00 - 20:00" or "Sunday Closed".
        /// </summary>
        public override string ToString() =>
            IsClosed ? $"{DayName} {Translator.Translate("LBL_Closed")}" : $"{DayName} {StartTime:hh\\:mm} - {EndTime:hh\\:mm}";
    }
}
