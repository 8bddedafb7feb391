/*
 * Models an event for display and editing, with change notifications raised through the base model
 * for the values a view binds to. Four picker properties hold the chosen dates and times
 * separately. They keep start no later than end by pushing the opposite side forward or back. The
 * pickers and the SystemPrivacy enum view of SystemPrivacyID are excluded from JSON. Setting
 * IsUnlimitedAttendees clears or restores TotalSeats. New instances default to public privacy, and
 * Clone returns a shallow copy.
 */
using System;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Models.Base;
using Gartevik.Shared.Enumerations;

namespace Gartevik.Models
{
    public class Event : BaseModel
    {
        private DateTime _startDatePicker;
        private DateTime _endDatePicker;
        private TimeSpan _startTimePicker;
        private TimeSpan _endTimePicker;

        private int _systemPrivacyID;
        private string _category_Description;
        private bool _isUnlimitedAttendees;

        #region Simple Properties

        public string Name { get; set; }
        public string Description { get; set; }
        public string ContactName { get; set; }
        public string ContactPhone { get; set; }
        public string ContactMobile { get; set; }
        public string ContactEmail { get; set; }
        public string Address { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public int? CategoryID { get; set; }

        /// <summary>
        /// Unlike most simple properties here, this one raises a change notification when set; the
        /// auto-properties around it raise nothing.
        /// </summary>
        public string Category_Description { get => _category_Description; 
            set 
            { 
                _category_Description = value;
                OnPropertyChanged(nameof(Category_Description));
            } }

        public int? TotalSeats { get; set; }
        public int BookedSeats { get; set; }
        public int AvailableSeats { get; set; }

        public DateTimeOffset StartAt { get; set; }
        public DateTimeOffset EndAt { get; set; }

        public decimal? Price { get; set; }

        public int? CurrencyID { get; set; }
        public int? BookingItemID { get; set; }

        public int? CommunityID { get; set; }
        public string Community_Name { get; set; }

        public int SystemBookingStatusID { get; set; }

        public int? TenantID { get; set; }
        public int? TenantOutletID { get; set; }

        public bool IsAttending { get; set; }
        public bool ConsumerID { get; set; }
        public int? EventAttendanceID { get; set; }

        public string TenantOutlet_IconUrl { get; set; }
        public string BookingItem_IconUrl { get; set; }

        /// <summary>
        /// Also raises SystemPrivacy's change, because that read-only property is computed from
        /// this ID and has no setter of its own to notify.
        /// </summary>
        public int SystemPrivacyID
        { 
            get => _systemPrivacyID; 
            set 
            {
                _systemPrivacyID = value;
                OnPropertyChanged(nameof(SystemPrivacyID));
                OnPropertyChanged(nameof(SystemPrivacy));
            } 
        }

        public bool IsActive { get; set; }

        #endregion

        #region Picker Properties

        /// <summary>
        /// A start date later than the end date drags the end date to the same day; for example, a
        /// start two days after the end moves the end forward those two days. Going through the
        /// EndDatePicker property fires its notification too. Its own check then finds the end not
        /// before the new start and stops, so the two setters do not recurse.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public DateTime StartDatePicker 
        {
            get => _startDatePicker;
            set
            {
                _startDatePicker = value;

                if (value > _endDatePicker)
                {
                    EndDatePicker = value;
                }

                OnPropertyChanged(nameof(StartDatePicker));
            } 
        }

        /// <summary>
        /// Times are compared only when both picker dates are equal; on different days any time
        /// order is allowed. On the same day, a start of 14:00 against an end of 10:00 moves the
        /// end to 14:00.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public TimeSpan StartTimePicker
        {
            get => _startTimePicker;
            set
            {
                _startTimePicker = value;

                if (EndDatePicker == StartDatePicker && value > _endTimePicker)
                {
                    EndTimePicker = value;
                }

                OnPropertyChanged(nameof(StartTimePicker));
            }
        }

        /// <summary>
        /// An end date earlier than the start date pulls the start date back to it. The start
        /// setter then sees the dates equal and stops.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public DateTime EndDatePicker
        {
            get => _endDatePicker;
            set
            {
                _endDatePicker = value;

                if (value < _startDatePicker)
                {
                    StartDatePicker = value;
                }

                OnPropertyChanged(nameof(EndDatePicker));
            }
        }

        /// <summary>
        /// On a same-day event, an end time before the start time pulls the start time down to it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public TimeSpan EndTimePicker
        {
            get => _endTimePicker;
            set
            {
                _endTimePicker = value;

                if (EndDatePicker == StartDatePicker && value < _startTimePicker)
                {
                    StartTimePicker = value;
                }

                OnPropertyChanged(nameof(EndTimePicker));
            }
        }

        /// <summary>
        /// Casts the stored integer straight to the enum, so an ID with no matching member gives an
        /// unnamed enum value rather than an error.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public SystemPrivacy SystemPrivacy => (SystemPrivacy)SystemPrivacyID;

        /// <summary>
        /// Turning unlimited on nulls TotalSeats. Turning it off keeps any existing seat count and
        /// replaces only a null with 0, so switching to limited never leaves TotalSeats null. The
        /// notification fires before TotalSeats changes, and TotalSeats itself raises none.
        /// </summary>
        public bool IsUnlimitedAttendees 
        { 
            get => _isUnlimitedAttendees;
            set 
            {
                _isUnlimitedAttendees = value;
                OnPropertyChanged(nameof(IsUnlimitedAttendees));

                if (value)
                {
                    TotalSeats = null;
                }
                else if (TotalSeats == null)
                {
                    TotalSeats = 0;
                }
            }
        }

        #endregion

        /// <summary>
        /// Assigning through the property rather than the field raises both privacy notifications;
        /// failures are logged and rethrown.
        /// </summary>
        public Event()
        {
            try
            {
                SystemPrivacyID = (int)SystemPrivacy.Public;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// MemberwiseClone copies fields one level deep: value and string members become
        /// independent, while any reference-typed field would point at the same object in both
        /// copies.
        /// </summary>
        public Event Clone()
        {
            try
            {
                return (Event)this.MemberwiseClone();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
