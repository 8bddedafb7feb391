/*
 * Declares the booking item calls a page needs: browsing by outlet and item category and a date,
 * opening hours, the consumer's price on a booking date, and inserting or updating an item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Bookable items (services) of the outlets.
    /// </summary>
    public interface IBookingItemService
    {
        Task<List<BookingItem>> Browse(int? outletCategoryID, int? bookingItemCategoryID, DateTimeOffset? dateTimeOffset);
        Task<List<Occurrence>> GetOpeningHoursAsync(int bookingItemID);
        Task<BookingItemConsumerPriceResult> GetConsumerPrice(int bookingItemID, DateTimeOffset bookingDate, int consumerID);
        /// <summary>
        /// Insert and Update each return a BookingItem, so a caller can take the returned copy
        /// rather than the one it passed.
        /// </summary>
        Task<BookingItem> Insert(BookingItem item);
        Task<BookingItem> Update(BookingItem item);
    }
}
