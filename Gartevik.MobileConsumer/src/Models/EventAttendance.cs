/*
 * Represents one attendance reply to an event, with a seat count, plus a result type. The result
 * pairs an attendance record with validity flags, optional limit values in hours or days, and an
 * error message.
 */
using Gartevik.Core.Models.Base;
using Gartevik.Shared.Enumerations;

namespace Gartevik.Models
{
    public class EventAttendance : BaseModelTable
    {
        public int EventID { get; set; }
        public int? ConsumerID { get; set; }
        public string ContactName { get; set; }
        public bool IsAttending { get; set; }
        public int NbOfSeats { get; set; }
        public int SystemApplicationID { get; set; }

        /// <summary>
        /// The base constructor receives the consumer ID from the settings service, and every new
        /// record is tagged as coming from the mobile consumer application.
        /// </summary>
        public EventAttendance() : base(Gartevik.MobileConsumer.App.SettingsService.ConsumerID)
        {
            SystemApplicationID = (int)SystemApplication.MobileConsumer;
        }

    }

    public class EventAttendanceApiResult
    {
        public EventAttendance Data { get; set; }
        public bool IsValid { get; set; }
        public bool IsEventInactive { get; set; }
        public bool IsExpired { get; set; }
        public bool IsMaxCapacityReached { get; set; }
        public bool MinimumHoursBeforeCancellationInvalid { get; set; }
        public int? MinimumHoursBeforeCancellation { get; set; }
        public bool IsConsumerInactive { get; set; }
        public bool MaximumDaysBeforeBookingInvalid { get; set; }
        public int? MaximumDaysBeforeBooking { get; set; }
        public string ErrorMessage { get; set; }
    }
}
