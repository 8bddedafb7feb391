/*
 * Holds the settings of one bookable item: its duration limits, pricing flags, participant limits,
 * calendar visibility and opening hours. It is serialized with Newtonsoft.Json, and the computed
 * or screen-only members are marked JsonIgnore so they stay out of the JSON. Most setters raise
 * OnPropertyChanged so bound views refresh. Choosing a SelectedBookingDurationPattern writes its
 * ID and default calendar type into the raw ID properties, then notifies the enum views and the
 * IsDaily and IsHourly flags built on them. The constructor passes App.SettingsService.ConsumerID
 * to the base and fills in defaults, so the settings service must be ready before any instance is
 * created.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models;
using Gartevik.Core.Models.Base;
using Gartevik.MobileConsumer;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Shared.Enumerations;

namespace Gartevik.Models
{
    public class BookingItem : BaseModelTable
    {
        private bool _isSelected;
        /// <summary>
        /// Backing field for the pattern object that has ID and DefaultSystemCalendarTypeID; it
        /// differs from the enum read through BookingDurationPattern.
        /// </summary>
        private SystemDurationPattern _selectedBookingDurationPattern;
        private bool _hasPrice;
        private decimal? _price;
        private int? _minimumBookingDuration_Hours;
        private int? _maximumBookingDuration_Hours;
        private int? _minimumBookingDuration_Minutes;
        private int? _maximumBookingDuration_Minutes;
        private int? _minimumBookingDuration_Days;
        private int? _maximumBookingDuration_Days;
        private Media _newIconFile;
        private bool _hasNewIcon;
        private int? _startTimeIncrement_Minutes;
        private Category _selectedCategory;
        private bool _isBookingApprovalRequired;
        private bool _useBusinessHours;

        private ObservableCollection<Occurrence> _openingHours;
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int NbOfInstances { get; set; }
        public int SystemCalendarTypeID { get; set; }
        /// <summary>
        /// Raw pattern ID that BookingDurationPattern, IsDaily and IsHourly read;
        /// SelectedBookingDurationPattern overwrites it.
        /// </summary>
        public int BookingDurationPatternID { get; set; }

        public int MinimumBookingDuration { get; set; }
        public int MaximumBookingDuration { get; set; }

        public TimeSpan? DefaultCheckinTime { get; set; }
        public TimeSpan? DefaultCheckOutTime { get; set; }

        public bool HasPrice
        {
            get => _hasPrice;
            set
            {
                _hasPrice = value;
                // Turning the price off also clears Price, so a stale amount is not kept; Price
                // raises its own notification before HasPrice does.
                if (!value)
                {
                    Price = null;
                }
                OnPropertyChanged();
            }
        }

        public decimal? Price
        {
            get => _price;
            set
            {
                _price = value;
                OnPropertyChanged();
            }
        }

        public int? CurrencyID { get; set; }
        public string Currency_Symbol { get; set; }
        public bool IsBookingApprovalRequired
        {
            get => _isBookingApprovalRequired;
            set
            {
                _isBookingApprovalRequired = value;
                OnPropertyChanged();
            }
        }
        public int? BookingItemGroupID { get; set; }
        public string IconUrl { get; set; }
        public int TenantID { get; set; }
        public int TenantOutletID { get; set; }
        public string TenantOutlet_Name { get; set; }
        public int? CategoryID { get; set; }
        public string SortOrder { get; set; }
        public bool AllowMemberBooking { get; set; }
        public bool IsVisibleOnMobile { get; set; }
        public bool IsPricedPerParticipant { get; set; }
        public int? MinimumParticipants { get; set; }
        public int? MaximumParticipants { get; set; }
        public bool IsPricedPerOccurrence { get; set; }
        public bool IsUpfrontPaymentRequired { get; set; }
        public bool IsDoubleParticipantAllowed { get; set; }
        public bool IsDoubleParticipantPriceDivided { get; set; }

        [JsonIgnore]
        public Shared.Enumerations.SystemCalendarType SystemCalendarType => (Shared.Enumerations.SystemCalendarType) SystemCalendarTypeID;
        [JsonIgnore]
        public Shared.Enumerations.SystemDurationPattern BookingDurationPattern => (Shared.Enumerations.SystemDurationPattern) BookingDurationPatternID;

        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        public SystemDurationPattern SelectedBookingDurationPattern
        {
            get => _selectedBookingDurationPattern;
            set
            {
                // A null selection is ignored, so clearing a bound picker leaves the stored IDs
                // and the previous selection in place.
                if (value is null)
                    return;

                _selectedBookingDurationPattern = value;
                BookingDurationPatternID = value.ID;
                // The calendar type is replaced by the pattern's default, so choosing a pattern
                // discards any calendar type set before it; the fallback is 0.
                SystemCalendarTypeID = value?.DefaultSystemCalendarTypeID ?? 0;
                OnPropertyChanged();
                // The enum view and the daily and hourly flags are computed from
                // BookingDurationPatternID and have no setters, so they are notified here
                // explicitly.
                OnPropertyChanged(nameof(BookingDurationPattern));
                OnPropertyChanged(nameof(IsDaily));
                OnPropertyChanged(nameof(IsHourly));
            }
        }

        [JsonIgnore]
        public Category SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // Same null rule as the pattern: null is ignored and CategoryID keeps its last
                // value.
                if (value is null)
                    return;

                _selectedCategory = value;
                CategoryID = value.ID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The Days, Hours and Minutes parts are stored separately; nothing in this class combines
        /// them into the TotalMinutes properties.
        /// </summary>
        public int? MinimumBookingDuration_Days
        {
            get => _minimumBookingDuration_Days;
            set
            {
                _minimumBookingDuration_Days = value;
                OnPropertyChanged();
            }
        }

        public int? MinimumBookingDuration_Hours
        {
            get => _minimumBookingDuration_Hours;
            set
            {
                _minimumBookingDuration_Hours = value;
                OnPropertyChanged();
            }
        }

        public int? MinimumBookingDuration_Minutes
        {
            get => _minimumBookingDuration_Minutes;
            set
            {
                _minimumBookingDuration_Minutes = value;
                OnPropertyChanged();
            }
        }

        public int? MaximumBookingDuration_Days
        {
            get => _maximumBookingDuration_Days;
            set
            {
                _maximumBookingDuration_Days = value;
                OnPropertyChanged();
            }
        }

        public int? MaximumBookingDuration_Hours
        {
            get => _maximumBookingDuration_Hours;
            set
            {
                _maximumBookingDuration_Hours = value;
                OnPropertyChanged();
            }
        }

        public int? MaximumBookingDuration_Minutes
        {
            get => _maximumBookingDuration_Minutes;
            set
            {
                _maximumBookingDuration_Minutes = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// MinimumDurationTime and MaximumDurationTime read only these totals.
        /// </summary>
        public int? MinimumBookingDuration_TotalMinutes { get; set; }
        public int? MaximumBookingDuration_TotalMinutes { get; set; }
        public int? StartTimeIncrement_Minutes
        {
            get => _startTimeIncrement_Minutes;
            set
            {
                _startTimeIncrement_Minutes = value;
                OnPropertyChanged();
            }
        }
        public int? BookingExtensionIncrement_Minutes { get; set; }
        public bool UseBusinessHours
        {
            get => _useBusinessHours;
            set
            {
                _useBusinessHours = value;
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        public bool IsDaily => BookingDurationPattern == Shared.Enumerations.SystemDurationPattern.NbOfDays ||
                               BookingDurationPattern == Shared.Enumerations.SystemDurationPattern.NbOfNights;

        [JsonIgnore]
        public bool IsHourly => BookingDurationPattern == Shared.Enumerations.SystemDurationPattern.NbOfHours;
        [JsonIgnore]
        public TimeSpan MinimumDurationTime
        {
            get
            {
                // A null total gives TimeSpan.Zero; for example, 90 gives 1 hour 30 minutes.
                var durationTime = new TimeSpan();
                if(MinimumBookingDuration_TotalMinutes.HasValue)
                {
                    durationTime = TimeSpan.FromMinutes(MinimumBookingDuration_TotalMinutes.Value);
                }

                return durationTime;
            }
        }
        [JsonIgnore]
        public TimeSpan MaximumDurationTime
        {
            get
            {
                // Same conversion as the minimum: null gives zero and 1440 gives one day.
                var durationTime = new TimeSpan();
                if (MaximumBookingDuration_TotalMinutes.HasValue)
                {
                    durationTime = TimeSpan.FromMinutes(MaximumBookingDuration_TotalMinutes.Value);
                }

                return durationTime;
            }
        }

        public Media NewIcon
        {
            get => _newIconFile;
            set
            {
                _newIconFile = value;
                OnPropertyChanged();
            }
        }

        public bool HasNewIcon
        {
            get => _hasNewIcon;
            set
            {
                _hasNewIcon = value;
                OnPropertyChanged();
            }
        }
        public int? CalendarVisibilityInMonths { get; set; }
        public int? CalendarVisibilityInWeeks { get; set; }
        public int? CalendarVisibilityInDays { get; set; }
        public int? MaximumDaysBeforeBooking { get; set; }
        public int? MinimumHoursBeforeCancellation { get; set; }
        public string ParticipantSectionDescription { get; set; }
        public string AccessoriesSectionDescription { get; set; }

        #region STATIC PROPERTIES ON BOOKING, PARTICIPANCE AND PAYMENT

        public ObservableCollection<Occurrence> OpeningHours
        {
            get => _openingHours;
            set
            {
                _openingHours = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Shallow copy: the clone shares the OpeningHours collection, SelectedCategory,
        /// SelectedBookingDurationPattern and NewIcon with the source, so changing the clone's
        /// collection also changes the source's.
        /// </summary>
        public BookingItem Clone()
        {
            try
            {
                return (BookingItem) MemberwiseClone();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// The consumer ID from the settings service goes to the base constructor.
        /// </summary>
        public BookingItem():base(App.SettingsService.ConsumerID)

        {
                try
                {
                    NbOfInstances = 1;
                    UseBusinessHours = true;//by default all booking with predefined slot.
                    OpeningHours = new ObservableCollection<Occurrence>();
                    // Primary is only the starting calendar type; choosing a duration pattern
                    // replaces it. Any error in these defaults is handled here and not rethrown,
                    // so construction still returns an object.
                    SystemCalendarTypeID = (int)SystemCalendarType.Primary;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
        }
    }
}
