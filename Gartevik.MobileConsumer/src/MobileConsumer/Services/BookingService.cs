/*
 * Saves a booking by choosing insert or update from its ID, stamping who changed it and when, and
 * turns a rejected API result into one translated dialog before returning null. It reads upcoming
 * bookings in two ways: a plain query-string filter passed to the base Get, or a structured filter
 * expression sent through the generic search service. Cancelling sends a PATCH whose body carries
 * only the booking GUID. Submitting a review posts to a "SubmitReview" sub-route and keeps the
 * first returned booking. Every method logs an exception through ExceptionHandler and then
 * rethrows it, so callers still see the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models;
using Gartevik.Core.Services;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Shared.Enumerations;
using System.Web;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class BookingService : BaseDataService_V2<Booking>, IBookingService
    {
        public BookingService(IRequestProvider requestProvider) : base(requestProvider)
        {
        }
        
        /// <summary>
        /// Returns the server's saved booking only when the result is valid and carries Data. Any
        /// other outcome returns null: no result, a rejected result, or a valid result without
        /// Data. When the result is rejected, the user has already seen a dialog, so callers should
        /// treat null as "not saved" and not show a second message.
        /// </summary>
        public async Task<Booking> InsertOrUpdate(Booking item)
        {
            try
            {
                BookingApiResult result = null;

                // An ID of 0 marks a booking the server has not stored yet, so it is inserted with
                // creator fields. Any other ID is updated with modifier fields instead.
                if (item.ID == 0)
                {
                    item.CreatedBy = App.SettingsService.ConsumerID;
                    // DateTimeOffset.Now is the device's local clock with its UTC offset, not a
                    // server time.
                    item.CreatedDateOffline = DateTimeOffset.Now;

                    result = await Insert<BookingApiResult>(item);
                }
                else
                {
                    item.ModifiedBy = App.SettingsService.ConsumerID;
                    item.ModifiedDateOffline = DateTimeOffset.Now;

                    result = await Update<BookingApiResult>(item);
                }

                if(result != null)
                {
                    // The flags are tested in this order and only the first one that is set gets a
                    // dialog. For example, a result with both BookingItemInactive and
                    // SlotUnavailable shows only the deactivated-item message. If no flag is set
                    // and ErrorMessage is null or empty, no dialog appears, but the method still
                    // returns null.
                    if (!result.IsValid)
                    {
                        var dialogTitle = Translator.Translate("Invalid");

                        if(result.BookingItemInactive)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingItemDeactivated"), dialogTitle, "OK");
                        }
                        else if(result.IsInvalidMembership)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingItemNotInMembership"), dialogTitle, "OK");
                        }
                        else if (result.MinimumDurationInvalid)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingSlotMinimumDurationInvalid"), dialogTitle, "OK");
                        }
                        else if (result.MaximumDurationInvalid)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingSlotMaximumDurationInvalid"), dialogTitle, "OK");
                        }
                        else if (result.SlotUnavailable)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingSlotUnavailble"), dialogTitle, "OK");
                        }
                        else if (result.BookingAlreadyExists)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingAlreadyCreated"), dialogTitle, "OK");
                        }
                        else if (result.MaximumDaysBeforeBookingInvalid)
                        {
                            // The translated text holds a "{0}" placeholder that is filled by
                            // plain string replacement, not string.Format. A
                            // MaximumDaysBeforeBooking of 30 puts "30" where "{0}" stood. The
                            // cancellation and upcoming-booking messages below are filled the same
                            // way.
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingAllowedMaxDaysBeforeStart").Replace("{0}", result.MaximumDaysBeforeBooking.ToString()), dialogTitle, "OK");
                        }
                        else if (result.MinimumHoursBeforeCancellationInvalid)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingCancellationPolicy_Update").Replace("{0}", result.MinimumHoursBeforeCancellation.ToString()), dialogTitle, "OK");
                        }
                        else if (result.IsConsumerInactive)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_AccountDeactivated"), dialogTitle, "OK");
                        }
                        else if (result.IsBookingInThePast)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingInThePast"), dialogTitle, "OK");
                        }
                        else if (result.IsDuplicateBooking)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingDuplicate"), dialogTitle, "OK");
                        }
                        else if (result.IsMaxUpcomingBookingPerConsumerReached)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_MaxUpcomingBookingPerConsumerReached").Replace("{0}", result.MaximumUpcomingBookingsPerConsumer.ToString()), dialogTitle, "OK");
                        }
                        else if(result.ErrorMessage.EmptyIfNull().Length>0)
                        {
                            await CoreMessageDialog.ShowAsync(result.ErrorMessage, dialogTitle, "OK");
                        }

                        return null;
                    }
                    else
                    {
                        // A valid result without Data gives the same null as a failure, so callers
                        // cannot tell the two apart from the return value.
                        if (result.Data != null)
                        {
                            return result.Data;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged here and rethrown, so it still reaches the caller.
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Always sends "upcomingOnly=true", and adds the consumer only when consumerID has a
        /// value. For example, consumerID 42 gives "upcomingOnly=true&amp;ConsumerID=42", and null
        /// gives just "upcomingOnly=true".
        /// </summary>
        public async Task<List<Booking>> GetUpcoming(int? consumerID, int? per_page = default(int?), int? page = default(int?), string sort_by = "", ApiSortOrder? sort_order = default(ApiSortOrder?))
        {
            try
            {
                string customFilter = "";

                customFilter = "upcomingOnly=true";

                if (consumerID != null)
                {
                    customFilter += $"&ConsumerID={consumerID.Value}";
                }

                return await base.Get(per_page, page, "", sort_by, sort_order, customFilter);
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<List<Booking>> GetUpcoming_V2(int? consumerID, int? per_page = default(int?), int? page = default(int?), string sort_by = "", ApiSortOrder? sort_order = default(ApiSortOrder?))
        {
            try
            {
                string filters = "";

                // The filter grammar is field:operator:value, with clauses joined by ":and:".
                // Field names come from nameof, so renaming a Booking property changes the text
                // sent to the server. The participant filter uses the signed-in ConsumerID from
                // settings.
                filters = $"{nameof(Booking.ConsumerID_Participant)}{":equals:"}{App.SettingsService.ConsumerID}";
                // greater_than is strict and takes the time at the moment of the call, so a
                // booking that starts exactly now is left out.
                filters += $":and:{nameof(Booking.StartAt)}:greater_than:{DateTimeOffset.Now.ToHttpParameterDateTime(true)}";
                // The cancelled status goes out as its integer enum value, which removes cancelled
                // bookings from the list.
                filters += $":and:{nameof(Booking.SystemBookingStatusID)}{":not_equal:"}{(int)SystemBookingStatus.Cancelled}";
                
                var data = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<Booking>(filters, 
                    per_page, 
                    page, 
                    "", 
                    sort_by, 
                    sort_order, "BookingPerConsumer", false);

                return data;
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<BookingApiResult_Cancel> CancelBooking(Guid bookingGUID)
        {
            try
            {
                // Only GUID is set on this body. Every other field keeps its default and is sent
                // as such in the PATCH to the service's base URL.
                var item = new Booking { GUID = bookingGUID };
                // If ApiUrlBase is null, the request goes to the root of the API connection
                // string.
                string apiURL = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "");
                return await _requestProvider.PatchAsync<BookingApiResult_Cancel, Booking>(apiURL, item);
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<Booking> SubmitReview(Booking booking)
        {
            try
            {
                string apiURL = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "SubmitReview");

                // The fourth argument is true, which the request provider takes as "authentication
                // required", as seen in ConsumerService.
                var result = await _requestProvider.PostAsync<List<Booking>, Booking>(apiURL, booking, "", true);

                if (result != null)
                {
                    // The endpoint answers with a list, and only its first booking is returned. An
                    // empty list gives null.
                    return result.FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
