/*
 * Models a consumer booking in the mobile app and defines the shapes of the booking API's replies.
 * Booking holds the values sent to and received from the API, and many of its setters raise change
 * notices so bound views refresh. Its computed values include display dates, a night count, status
 * text, ownership checks and a price coefficient, and several of these are marked JsonIgnore so
 * they stay out of JSON. A typical flow creates a Booking and calls SetBookingItem, which copies
 * price, currency and outlet values and fixes UtcOffset. SetStartDate and SetEndDate come next and
 * build their offsets from that UtcOffset, so SetBookingItem must run first. BookingApiResult and
 * BookingApiResult_Cancel wrap a returned Booking with validation or success flags and an error
 * message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models.Base;
using Gartevik.MobileConsumer;
using Gartevik.Shared.Enumerations;

namespace Gartevik.Models
{
    /// <summary>
    /// CreatedBy and OnPropertyChanged come from its base, and the constructor passes the consumer
    /// ID from settings to that base.
    /// </summary>
    public class Booking : BaseModelTable
    {
        /// <summary>
        /// Backs BookingItem; BookingPriceCoefficient reads this item's duration pattern and
        /// minimum duration.
        /// </summary>
        private BookingItem _bookingItem;

        private string _bookingItem_name;

        private DateTimeOffset? _startAt;
        private DateTimeOffset? _endAt;
        /// <summary>
        /// Only SetDates writes this, and it is true only when that call received both a start time
        /// and an end time.
        /// </summary>
        private bool _hasTimeSlot;
        private decimal? _price;
        private string _systemCurrency_symbol;
        private string _contactName;
        private string _contactPhone;
        private string _contactMobile;
        private string _contactEmail;
        private string _internalRemarks;
        private string _consumerRemarks;
        private int _systemBookingStatusID;
        private string _consumerFeedback;
        private int? _consumerRating;
        private ObservableCollection<BookingProduct> _bookingProducts;
        private ObservableCollection<BookingParticipant> _bookingParticipants;

        public string TransactionNo { get; set; }
        public int BookingItemID { get; set; }
        public int? EventID { get; set; }
        public string Name { get; set; }
        public int TenantOutletID { get; set; }
        public string BookingItem_Name
        {
            get => _bookingItem_name;
            set
            {
                _bookingItem_name = value;
                OnPropertyChanged(nameof(BookingItem_Name));
            }
        }
        /// <summary>
        /// Offset applied by SetStartDate and SetEndDate; it stays TimeSpan.Zero until
        /// SetBookingItem sets it.
        /// </summary>
        public TimeSpan UtcOffset { get; set; }

        /// <summary>
        /// Also notifies SystemBookingStatus, because that property is only a cast of this ID and
        /// has no setter of its own.
        /// </summary>
        public int SystemBookingStatusID
        {
            get => _systemBookingStatusID;
            set
            {
                _systemBookingStatusID = value;
                OnPropertyChanged(nameof(SystemBookingStatusID));
                OnPropertyChanged(nameof(SystemBookingStatus));
            }
        }
        /// <summary>
        /// Also notifies DisplayBookingDates and NbOfNights, which are computed from StartAt and
        /// EndAt; the EndAt setter does the same.
        /// </summary>
        public DateTimeOffset? StartAt
        {
            get => _startAt;
            set
            {
                _startAt = value;
                OnPropertyChanged(nameof(StartAt));
                OnPropertyChanged(nameof(DisplayBookingDates));
                OnPropertyChanged(nameof(NbOfNights));
            }
        }
        public DateTimeOffset? EndAt
        {
            get => _endAt;
            set
            {
                _endAt = value;
                OnPropertyChanged(nameof(EndAt));
                OnPropertyChanged(nameof(DisplayBookingDates));
                OnPropertyChanged(nameof(NbOfNights));
            }
        }
        public decimal? Price
        {
            get => _price;
            set
            {
                _price = value;
                OnPropertyChanged(nameof(Price));
            }
        }
        public int? CurrencyID { get; set; }
        public string Currency_Symbol
        {
            get => _systemCurrency_symbol;
            set
            {
                _systemCurrency_symbol = value;
                OnPropertyChanged(nameof(Currency_Symbol));
            }

        }
        /// <summary>
        /// Kept out of JSON, so a deserialised booking reads false here until SetDates runs.
        /// </summary>
        [JsonIgnore]
        public bool HasTimeSlot
        {
            get => _hasTimeSlot;
            set
            {
                _hasTimeSlot = value;
                OnPropertyChanged(nameof(HasTimeSlot));
            }
        }

        public string ContactName
        {
            get => _contactName;
            set
            {
                _contactName = value;
                OnPropertyChanged(nameof(ContactName));
            }
        }
        public string ContactPhone
        {
            get => _contactPhone;
            set
            {
                _contactPhone = value;
                OnPropertyChanged(nameof(ContactPhone));
            }
        }
        public string ContactMobile
        {
            get => _contactMobile;
            set
            {
                _contactMobile = value;
                OnPropertyChanged(nameof(ContactMobile));
            }
        }
        public string ContactEmail
        {
            get => _contactEmail;
            set
            {
                _contactEmail = value;
                OnPropertyChanged(nameof(ContactEmail));
            }
        }
        public string InternalRemarks
        {
            get => _internalRemarks;
            set
            {
                _internalRemarks = value;
                OnPropertyChanged(nameof(InternalRemarks));
            }
        }
        public string ConsumerRemarks
        {
            get => _consumerRemarks;
            set
            {
                _consumerRemarks = value;
                OnPropertyChanged(nameof(ConsumerRemarks));
            }
        }
        public int? ConsumerID { get; set; }
        public int? CancellationReasonID { get; set; }
        public string CancellationReasonRemarks { get; set; }
        public DateTimeOffset? CancelledDate { get; set; }
        public int? ApprovedBy { get; set; }
        public int LicenceID { get; set; }
        public string LicenceKey { get; set; }

        public int TenantID { get; set; }
        public string TenantOutlet_Name { get; set; }
        public string BookingItem_IconUrl { get; set; }
        /// <summary>
        /// Computed and not serialised: the app flag picks the outlet's icon over the booking
        /// item's icon.
        /// </summary>
        [JsonIgnore]
        public string IconUrl
        {
            get
            {
                if (App.IsGartevikApp)
                {
                    return TenantOutlet_IconUrl;
                }
                else { return BookingItem_IconUrl; }
            }
        }
        //Foreign key => child bookingItem
        public BookingItem BookingItem
        {
            get => _bookingItem;
            set
            {
                _bookingItem = value;
                OnPropertyChanged(nameof(BookingItem));
            }
        }
        /// <summary>
        /// Empty when either end is missing. The same-day test compares each value's date in its
        /// own stored offset, but the text shows both ends converted to device local time. Output
        /// is a short weekday, day and short month in the current culture, with two such parts
        /// joined by " - " for a multi-day booking.
        /// </summary>
        [JsonIgnore]
        public string DisplayBookingDates
        {
            get
            {
                if (!StartAt.HasValue || !EndAt.HasValue) { return ""; }
                if (StartAt.Value.Date != EndAt.Value.Date)
                {
                    return $"{StartAt.Value.ToLocalTime().ToString("ddd dd MMM")} - {EndAt.Value.ToLocalTime().ToString("ddd dd MMM")}";
                }
                return StartAt.Value.ToLocalTime().ToString("ddd dd MMM");
            }
        }
        /// <summary>
        /// Raw elapsed days rather than a count of calendar nights. A start at 14:00 and an end two
        /// days later at 11:00 is 45 hours, giving 1.875. Returns 0 when either end is missing.
        /// </summary>
        [JsonIgnore]
        public double NbOfNights
        {
            get
            {
                if (StartAt.HasValue && EndAt.HasValue)
                {
                    return (EndAt.Value - StartAt.Value).TotalDays;
                }
                return 0;
            }
        }
        public int BookingItem_CategoryID { get; set; }
        public string BookingItem_Category { get; set; }
        public string TenantOutlet_IconUrl { get; set; }
        public string TenantOutlet_Address { get; set; }
        public decimal? TenantOutlet_Rating { get; set; }
        public double? TenantOutlet_Latitude { get; set; }
        public double? TenantOutlet_Longitude { get; set; }
        public int TenantOutlet_CategoryID { get; set; }
        public string TenantOutlet_Category { get; set; }
        public string TenantOutlet_Phone { get; set; }
        public string TenantOutlet_Email { get; set; }
        /// <summary>
        /// Maps the status ID to a translation key. Casting an unknown int to the enum does not
        /// throw, so any ID outside the six handled statuses yields an empty string.
        /// </summary>
        public string Status_Description
        {
            get
            {
                switch ((SystemBookingStatus)SystemBookingStatusID)
                {
                    case SystemBookingStatus.Upcoming:
                        return Translator.Translate("BookingStatus_Upcoming");
                    case SystemBookingStatus.Pending:
                        return Translator.Translate("BookingStatus_RequireApproval");
                    case SystemBookingStatus.Cancelled:
                        return Translator.Translate("BookingStatus_Cancelled");
                    case SystemBookingStatus.Completed:
                        return Translator.Translate("BookingStatus_Completed");
                    case SystemBookingStatus.Expired:
                        return Translator.Translate("BookingStatus_Expired");
                    case SystemBookingStatus.AwaitingPayment:
                        return Translator.Translate("BookingStatus_AwaitingPayment");
                    default:
                        return "";
                }
            }
        }
        public string ConsumerFeedback
        {
            get => _consumerFeedback;
            set
            {
                _consumerFeedback = value;
                OnPropertyChanged(nameof(ConsumerFeedback));
            }
        }
        public int? ConsumerRating
        {
            get => _consumerRating;
            set
            {
                _consumerRating = value;
                OnPropertyChanged(nameof(ConsumerRating));
            }
        }
        public int? SystemApplicationID { get; set; }
        public bool IsUpfrontPaymentRequired { get; set; }
        public DateTimeOffset? UpfrontPaymentDeadlineDateTime { get; set; }
        public bool IsDoubleParticipantAllowed { get; set; }
        public bool IsDoubleParticipantPriceDivided { get; set; }
        public bool IsDouble { get; set; }
        public bool IsPaid { get; set; }
        public DateTimeOffset? PaidAt { get; set; }
        public decimal AmountDue { get; set; }
        public decimal AmountPaid { get; set; }
        public bool IsRefunded { get; set; }
        public decimal AmountRefunded { get; set; }
        public DateTimeOffset? RefundedAt { get; set; }

        /// <summary>
        /// True once the booking carries a consumer ID, whatever its value.
        /// </summary>
        [JsonIgnore]
        public bool IsConsumerMapped => ConsumerID.HasValue;
        [JsonIgnore]
        public SystemBookingStatus SystemBookingStatus => (SystemBookingStatus)SystemBookingStatusID;
        /// <summary>
        /// Editing needs both ownership and one of three open statuses: Upcoming, Pending or
        /// AwaitingPayment. Cancelled, Completed and Expired bookings are read-only even for their
        /// owner.
        /// </summary>
        [JsonIgnore]
        public bool IsEditable
        {
            get
            {
                return (SystemBookingStatus == SystemBookingStatus.Upcoming
                    || SystemBookingStatus == SystemBookingStatus.Pending
                    || SystemBookingStatus == SystemBookingStatus.AwaitingPayment)
                    && IsOwner;
            }
        }
        /// <summary>
        /// Narrower than IsEditable: only an owner's booking in AwaitingPayment can be paid.
        /// </summary>
        [JsonIgnore]
        public bool IsPayable
        {
            get
            {
                return SystemBookingStatus == SystemBookingStatus.AwaitingPayment && IsOwner;

            }
        }

        public bool AllowRescheduling { get; set; }
        /// <summary>
        /// True when either the booking's consumer or the base's creator matches the consumer ID
        /// held in settings.
        /// </summary>
        [JsonIgnore]
        public bool IsOwner => ConsumerID == App.SettingsService.ConsumerID || CreatedBy == App.SettingsService.ConsumerID;
        public int ConsumerID_Participant { get; set; }
        /// <summary>
        /// Factor that scales price by duration. It stays 1 unless BookingItem is set, uses
        /// FixedInterval, has a minimum duration and both ends exist. Otherwise it is elapsed
        /// minutes divided by that minimum: 90 minutes on a 30-minute item gives 3, and 45 minutes
        /// gives 1.5, since nothing rounds it.
        /// </summary>
        [JsonIgnore]
        public decimal BookingPriceCoefficient
        {
            get
            {
                decimal result = 1;
                if (BookingItem == null) { return result; }
                if (BookingItem.BookingDurationPattern == Shared.Enumerations.SystemDurationPattern.FixedInterval)
                {
                    if (BookingItem.MinimumBookingDuration_TotalMinutes.HasValue)
                    {
                        if (EndAt.HasValue && StartAt.HasValue)
                        {
                            result = Convert.ToDecimal((EndAt.Value - StartAt.Value).TotalMinutes) / BookingItem.MinimumBookingDuration_TotalMinutes.Value;
                        }
                    }
                }

                return result;
            }
        }
        public ObservableCollection<BookingProduct> BookingProducts
        {
            get => _bookingProducts;
            set
            {
                _bookingProducts = value;
                OnPropertyChanged(nameof(BookingProducts));
            }
        }
        public ObservableCollection<BookingParticipant> BookingParticipants
        {
            get => _bookingParticipants;
            set
            {
                _bookingParticipants = value;
                OnPropertyChanged(nameof(BookingParticipants));
            }
        }
        /// <summary>
        /// Unlike the two collections above, the constructor does not create this one, so it stays
        /// null until assigned.
        /// </summary>
        public List<BookingPayment> BookingPayments { get; set; }

        /// <summary>
        /// Stamps the licence key and mobile-consumer application ID. It also creates both
        /// observable collections, so callers can add products and participants straight away.
        /// </summary>
        public Booking() : base(App.SettingsService.ConsumerID)
        {
            try
            {
                LicenceKey = App.LicenceKey;
                SystemApplicationID = (int)Shared.Enumerations.SystemApplication.MobileConsumer;
                BookingProducts = new ObservableCollection<BookingProduct>();
                BookingParticipants = new ObservableCollection<BookingParticipant>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                // Logs the exception, then rethrows it so the caller still sees the failure; the
                // other methods here follow the same pattern.
                throw ex;
            }
        }
        /// <summary>
        /// Copies values from the item but does not assign the BookingItem property, which
        /// BookingPriceCoefficient depends on.
        /// </summary>
        public void SetBookingItem(BookingItem value, TimeSpan? utcOffset = null)
        {
            try
            {
                // A missing offset becomes zero, so later SetStartDate and SetEndDate calls build
                // UTC values.
                UtcOffset = utcOffset == null ? TimeSpan.Zero : utcOffset.Value;
                // A null item clears earlier values rather than keeping them: IDs become 0, flags
                // false, price and currency null, and the name goes through EmptyIfNull.
                BookingItemID = value?.ID ?? 0;
                TenantOutletID = value?.TenantOutletID ?? 0;
                BookingItem_Name = (value?.Name).EmptyIfNull();
                TenantID = value?.TenantID ?? 0;
                Price = value?.Price;
                CurrencyID = value?.CurrencyID;
                Currency_Symbol = value?.Currency_Symbol;
                IsUpfrontPaymentRequired = value?.IsUpfrontPaymentRequired ?? false;
                IsDoubleParticipantAllowed = value?.IsDoubleParticipantAllowed ?? false;
                IsDoubleParticipantPriceDivided = value?.IsDoubleParticipantPriceDivided ?? false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Sets both ends in one call and is the only method that decides HasTimeSlot.
        /// </summary>
        public void SetDates(DateTime? startDate, DateTime? endDate, TimeSpan? startTime, TimeSpan? endTime)
        {
            try
            {
                // Reset first, so a call that lacks either time leaves no stale slot flag.
                HasTimeSlot = false;

                // A missing date on either side clears both ends together.
                if (!startDate.HasValue || !endDate.HasValue)
                {
                    StartAt = null;
                    EndAt = null;
                }
                else
                {
                    // The single-argument DateTimeOffset constructor takes its offset from the
                    // date's Kind (zero for Utc, the device zone otherwise). Unlike SetStartDate
                    // and SetEndDate, it ignores UtcOffset.
                    StartAt = new DateTimeOffset(startDate.Value.Date);
                    EndAt = new DateTimeOffset(endDate.Value.Date);

                    // Times are added to midnight, so 09:30 gives 09:30 on that date; a span of 24
                    // hours or more carries into later days.
                    if (startTime.HasValue) { StartAt = StartAt.Value.Add(startTime.Value); }
                    if (endTime.HasValue) { EndAt = EndAt.Value.Add(endTime.Value); }

                    if (startTime.HasValue && endTime.HasValue) { HasTimeSlot = true; }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Rebuilds StartAt alone, at midnight in UtcOffset plus the optional time, and leaves
        /// EndAt and HasTimeSlot untouched. With UtcOffset +02:00 and a time of 09:30, the result
        /// is 09:30+02:00 on the given date.
        /// </summary>
        public void SetStartDate(DateTime? startDate, TimeSpan? startTime)
        {
            try
            {
                if (!startDate.HasValue)
                {
                    StartAt = null;
                }
                else
                {
                    // This constructor throws ArgumentException when a Utc or Local date's offset
                    // differs from UtcOffset; the catch logs that exception and rethrows it.
                    StartAt = new DateTimeOffset(startDate.Value.Date, UtcOffset);
                    if (startTime.HasValue) { StartAt = StartAt.Value.Add(startTime.Value); }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }
        /// <summary>
        /// Mirrors SetStartDate for EndAt, using the same UtcOffset and leaving StartAt untouched.
        /// </summary>
        public void SetEndDate(DateTime? endDate, TimeSpan? endTime)
        {
            try
            {
                if (!endDate.HasValue)
                {
                    EndAt = null;
                }
                else
                {
                    EndAt = new DateTimeOffset(endDate.Value.Date, UtcOffset);
                    if (endTime.HasValue) { EndAt = EndAt.Value.Add(endTime.Value); }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Shallow copy: the clone shares BookingItem, both observable collections and
        /// BookingPayments with the original. Adding to a list through either copy therefore shows
        /// in both. A failure is handled and returns null instead of throwing.
        /// </summary>
        public Booking Clone()
        {
            try
            {
                return (Booking)MemberwiseClone();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                return null;
            }
        }


    }
    /// <summary>
    /// Validation reply for a booking request. Each nullable int sits beside the flag that shares
    /// its name stem, and ErrorMessage carries free text.
    /// </summary>
    public class BookingApiResult
    {
        public Booking Data { get; set; }
        public bool IsValid { get; set; }
        public bool SlotUnavailable { get; set; }
        public bool BookingAlreadyExists { get; set; }
        public bool MinimumDurationInvalid { get; set; }
        public bool MaximumDurationInvalid { get; set; }
        public bool BookingItemInactive { get; set; }
        public bool MaximumDaysBeforeBookingInvalid { get; set; }
        public int? MaximumDaysBeforeBooking { get; set; }
        public bool MinimumHoursBeforeCancellationInvalid { get; set; }
        public int? MinimumHoursBeforeCancellation { get; set; }
        public bool IsConsumerInactive { get; set; }
        public bool IsBookingInThePast { get; set; }
        public bool IsDuplicateBooking { get; set; }
        public bool IsInvalidMembership { get; set; }
        public bool IsMaxUpcomingBookingPerConsumerReached { get; set; }
        public int? MaximumUpcomingBookingsPerConsumer { get; set; }
        public string ErrorMessage { get; set; }
    }
    /// <summary>
    /// Cancellation reply: a success flag, the returned booking and an error message.
    /// </summary>
    public class BookingApiResult_Cancel
    {
        public Booking Data { get; set; }
        public bool IsSuccessful { get; set; }
        public string ErrorMessage { get; set; }
    }
}
