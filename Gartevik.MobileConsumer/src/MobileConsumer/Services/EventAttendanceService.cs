/*
 * Submits an event attendance to the server and turns a rejected result into one translated
 * message dialog for the user. InsertOrUpdate sends the item through the inherited Insert, checks
 * the returned result's flags in a fixed priority order, and returns the server's data only when
 * the result is valid. Any exception is logged and then rethrown to the caller.
 */
using System;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class EventAttendanceService : BaseDataService_V2<EventAttendance>, IEventAttendanceService
    {
        public EventAttendanceService(IRequestProvider requestProvider)
          : base(requestProvider, "", true)
        {
        }

        /// <summary>
        /// Returns null in three cases: the server returned no result, the attendance was rejected
        /// (after any dialog), or a valid result carried no Data, so callers cannot tell these
        /// cases apart from the return value alone.
        /// </summary>
        public async Task<EventAttendance> InsertOrUpdate(EventAttendance item)
        {
            try
            {
                EventAttendanceApiResult result = await this.Insert<EventAttendanceApiResult>(item);
                if (result != null)
                {
                    if (!result.IsValid)
                    {
                        // Only the first matching flag produces a dialog, so a result that is both
                        // expired and at full capacity shows only the expiry message.
                        if (result.IsExpired)
                        {
                            await CoreMessageDialog.ShowAsync(Core.Helpers.Translator.Translate("MSG_EventExpired"), Core.Helpers.Translator.Translate("Invalid"), "OK");
                        }
                        else if (result.IsMaxCapacityReached)
                        {
                            await CoreMessageDialog.ShowAsync(Core.Helpers.Translator.Translate("MSG_EventMaxCapacityReached"), Core.Helpers.Translator.Translate("Invalid"), "OK");
                        }
                        else if (result.IsEventInactive)
                        {
                            await CoreMessageDialog.ShowAsync(Core.Helpers.Translator.Translate("MSG_EventDeactivated"), Core.Helpers.Translator.Translate("Invalid"), "OK");
                        }
                        else if (result.MinimumHoursBeforeCancellationInvalid)
                        {
                            // The "{0}" placeholder in the translated text is replaced with the
                            // hour count, so a value of 24 puts "24" into the message.
                            await CoreMessageDialog.ShowAsync(Core.Helpers.Translator.Translate("MSG_BookingCancellationPolicy").Replace("{0}", result.MinimumHoursBeforeCancellation.ToString()), Core.Helpers.Translator.Translate("Invalid"), "OK");
                        }
                        else if (result.IsConsumerInactive)
                        {
                            await CoreMessageDialog.ShowAsync(Core.Helpers.Translator.Translate("MSG_AccountDeactivated"), Core.Helpers.Translator.Translate("Invalid"), "OK");
                        }
                        else if (result.MaximumDaysBeforeBookingInvalid)
                        {
                            // Unlike the branches above, this dialog is shown with an empty title.
                            await CoreMessageDialog.ShowAsync(Core.Helpers.Translator.Translate("MSG_BookingAllowedMaxDaysBeforeStart").Replace("{0}", result.MaximumDaysBeforeBooking.ToString()), "", "OK");
                        }
                        else if (result.ErrorMessage.EmptyIfNull().Length > 0)
                        {
                            await CoreMessageDialog.ShowAsync(result.ErrorMessage, "", "OK");
                        }
                    }
                    else if (result.Data != null)
                        return result.Data;
                }
                return null;
            }
            catch (Exception ex)
            {
                // Logging happens before the rethrow, so the failure is recorded and callers still
                // see it.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
