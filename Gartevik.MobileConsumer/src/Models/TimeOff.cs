/*
 * Models a block of time off, edited through four picker properties and stored as StartAt and
 * EndAt offsets. Every picker change discards the conflict-booking list and marks it unloaded,
 * then keeps start no later than end by moving the other side. StartAt and EndAt do not follow the
 * pickers. They change only when RefreshTimes combines the pickers with TenantOutlet_UtcOffset, or
 * when they are set directly. DisplayTimeOffDates formats those two values. The constructor picks
 * today at midnight for both ends and the default type.
 */
using System;
using System.Collections.Generic;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models.Base;
using Gartevik.Shared.Enumerations;

namespace Gartevik.Models
{
    public class TimeOff : BaseModelTable
    {
        #region Private fields

        private DateTimeOffset _startAt;
        private DateTimeOffset _endAt;

        private string _title;

        private DateTime _startDatePicker;
        private DateTime _endDatePicker;
        private TimeSpan _startTimePicker;
        private TimeSpan _endTimePicker;

        /// <summary>
        /// The conflict list and its loaded flag reset together in every picker setter, so
        /// conflicts found for an earlier range are dropped once any picker moves.
        /// </summary>
        private List<Booking> _conflictBookings;
        private bool _hasConflictBookingsLoaded;

        #endregion

        #region Picker Properties

        /// <summary>
        /// Notifies first, then resets conflicts, then checks order. A start two days after the end
        /// moves the end forward those two days. The end setter clears conflicts again and, finding
        /// the end not before the start, stops.
        /// </summary>
        public DateTime StartDatePicker
        {
            get => _startDatePicker;
            set
            {
                _startDatePicker = value;

                OnPropertyChanged(nameof(StartDatePicker));

                ConflictBookings = new List<Booking>();
                HasConflictBookingsLoaded = false;

                if (StartDatePicker > EndDatePicker)
                {
                    EndDatePicker = value;
                }
            }
        }

        /// <summary>
        /// An end date earlier than the start pulls the start date back to it, which clears
        /// conflicts again. The start setter then sees the dates equal and stops.
        /// </summary>
        public DateTime EndDatePicker
        {
            get => _endDatePicker;
            set
            {
                _endDatePicker = value;

                OnPropertyChanged(nameof(EndDatePicker));

                ConflictBookings = new List<Booking>();
                HasConflictBookingsLoaded = false;

                if (EndDatePicker < StartDatePicker)
                {
                    StartDatePicker = EndDatePicker;
                }
            }
        }

        /// <summary>
        /// Times are compared only when both dates are equal. On the same day, a start of 15:00
        /// against an end of 09:00 moves the end to 15:00; on different days any times are
        /// accepted.
        /// </summary>
        public TimeSpan StartTimePicker
        {
            get => _startTimePicker;
            set
            {
                _startTimePicker = value;

                OnPropertyChanged(nameof(StartTimePicker));

                ConflictBookings = new List<Booking>();
                HasConflictBookingsLoaded = false;

                if (StartTimePicker > EndTimePicker && StartDatePicker == EndDatePicker)
                {
                    EndTimePicker = StartTimePicker;
                }
            }
        }

        /// <summary>
        /// On the same day, an end time before the start time pulls the start time down to it.
        /// </summary>
        public TimeSpan EndTimePicker
        {
            get => _endTimePicker;
            set
            {
                _endTimePicker = value;

                OnPropertyChanged(nameof(EndTimePicker));

                ConflictBookings = new List<Booking>();
                HasConflictBookingsLoaded = false;

                if (EndTimePicker < StartTimePicker && StartDatePicker == EndDatePicker)
                {
                    StartTimePicker = EndTimePicker;
                }
            }
        }

        /// <summary>
        /// Setting StartAt or EndAt neither clears conflicts nor updates the pickers.
        /// </summary>
        public DateTimeOffset StartAt
        {
            get => _startAt;
            set
            {
                _startAt = value;

                OnPropertyChanged(nameof(StartAt));
            }
        }

        public DateTimeOffset EndAt
        {
            get => _endAt;
            set
            {
                _endAt = value;

                OnPropertyChanged(nameof(EndAt));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;

                OnPropertyChanged(nameof(Title));
            }
        }

        #endregion

        #region Simple Properties

        public int? SystemTimeOffTypeID { get; set; }

        public int? TenantID { get; set; }
        public int? TenantOutletID { get; set; }
        public int? BookingItemID { get; set; }

        /// <summary>
        /// Offset applied by RefreshTimes. It defaults to zero, which makes the built times UTC.
        /// </summary>
        public TimeSpan TenantOutlet_UtcOffset { get; set; }

        #endregion

        #region Display Properties

        /// <summary>
        /// Formats StartAt and EndAt in the device's local time, not the outlet offset. When the
        /// local dates differ, each end shows weekday, day, month and time. The year is added to
        /// both ends only when the start's year is not the current year.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string DisplayTimeOffDates
        {
            get
            {
                var value = "";

                if (StartAt.ToLocalTime().Date != EndAt.ToLocalTime().Date)
                {
                    if (StartAt.ToLocalTime().Year == DateTime.Today.Year)
                    {
                        value = StartAt.ToLocalTime().ToString("ddd dd MMM - H:mm") + " - " + EndAt.ToLocalTime().ToString("ddd dd MMM - H:mm");
                    }
                    else
                    {
                        value = StartAt.ToLocalTime().ToString("ddd dd MMM yyyy - H:mm") + " - " + EndAt.ToLocalTime().ToString("ddd dd MMM yyyy - H:mm");
                    }
                }
                else
                {
                    // For a single local day, the date appears once, with the year if it is not
                    // the current year, followed by ' | ' and the two times, such as '9:00 -
                    // 17:00'.
                    value = (StartAt.ToLocalTime().Year == DateTime.Today.Year ? StartAt.ToLocalTime().ToString("ddd dd MMM") : StartAt.ToLocalTime().ToString("ddd dd MMM yyyy")) + " | " + $"{StartAt.ToLocalTime().ToString("H:mm")} - { EndAt.ToLocalTime().ToString("H:mm")}";
                }

                return value;
            }
        }

        #endregion

        #region Control Properties

        /// <summary>
        /// Every picker setter resets this to false, so it stays false after any picker change
        /// until something sets it again.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool HasConflictBookingsLoaded 
        {
            get => _hasConflictBookingsLoaded; 
            set
            {
                _hasConflictBookingsLoaded = value;
                OnPropertyChanged(nameof(HasConflictBookingsLoaded));
            } 
        }

        /// <summary>
        /// Each picker change replaces this with a fresh empty list rather than clearing it in
        /// place, so a reference held elsewhere still sees the old contents.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<Booking> ConflictBookings { get => _conflictBookings; 
            set 
            {
                _conflictBookings = value;
                OnPropertyChanged(nameof(ConflictBookings));
            }
        }

        #endregion

        /// <summary>
        /// Errors here go to HandleException and are not rethrown, so construction completes even
        /// if initialisation stops part way.
        /// </summary>
        public TimeOff() : base(MobileConsumer.App.SettingsService.ConsumerID)
        {
            try
            {
                // Setting the start first already drags the default minimum end date up to today
                // through the start setter. The explicit end assignment then changes nothing but
                // clears conflicts again.
                StartDatePicker = DateTime.Now.Date;
                EndDatePicker = DateTime.Now.Date;

                // Both times are zero on the same day, so neither time setter adjusts the other.
                StartTimePicker = TimeSpan.Zero;
                EndTimePicker = TimeSpan.Zero;

                SystemTimeOffTypeID = (int)SystemTimeOffType.Default;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Shallow copy: the clone shares the same ConflictBookings list as the original.
        /// </summary>
        public TimeOff Clone()
        {
            try
            {
                return (TimeOff)this.MemberwiseClone();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        #region Functions

        /// <summary>
        /// Adds each picker time to its date and marks the result Unspecified, because
        /// DateTimeOffset throws for a Local or Utc kind whose offset disagrees. It then attaches
        /// TenantOutlet_UtcOffset. For example, 09:30 with a +02:00 offset gives 09:30+02:00, which
        /// is 07:30 UTC. An offset beyond 14 hours or not in whole minutes also throws, and the
        /// exception is passed to HandleException.
        /// </summary>
        public void RefreshTimes()
        {
            try
            {
                StartAt = new DateTimeOffset(DateTime.SpecifyKind(StartDatePicker.Date.Add(StartTimePicker), DateTimeKind.Unspecified), TenantOutlet_UtcOffset);

                EndAt = new DateTimeOffset(DateTime.SpecifyKind(EndDatePicker.Date.Add(EndTimePicker), DateTimeKind.Unspecified), TenantOutlet_UtcOffset);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion
    }
}
