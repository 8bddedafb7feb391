/*
 * Declares the consumer's booking calls: saving one, listing upcoming bookings a page at a time,
 * cancelling by GUID, submitting a review and reading one booking by GUID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Bookings of the signed-in consumer (api/Booking).
    /// </summary>
    public interface IBookingService
    {
        Task<Booking> InsertOrUpdate(Booking item);
        /// <summary>
        /// GetUpcoming and GetUpcoming_V2 take the same paging and sort parameters, with an empty
        /// sort_by and a null sort_order as defaults.
        /// </summary>
        Task<List<Booking>> GetUpcoming(int? consumerID, int? per_page = null, int? page = null, string sort_by = "", ApiSortOrder? sort_order = null);
        Task<List<Booking>> GetUpcoming_V2(int? consumerID, int? per_page = null, int? page = null, string sort_by = "", ApiSortOrder? sort_order = null);
        Task<BookingApiResult_Cancel> CancelBooking(Guid bookingGUID);
        Task<Booking> SubmitReview(Booking booking);
        Task<Booking> GetRecord(Guid guid);
    }
}
