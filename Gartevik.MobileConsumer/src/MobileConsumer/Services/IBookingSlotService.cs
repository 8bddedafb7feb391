using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Free and taken slots of a booking item: the hours of one day, or the days of a daily or
    /// nightly item.
    /// </summary>
    public interface IBookingSlotService
    {
        Task<List<BookingSlot>> GetItemsLiveAsync_Hourly(int bookingItemID, DateTime date);
        Task<List<BookingSlot>> GetItemsLiveAsync_Daily(int bookingItemID, Shared.Enumerations.SystemDurationPattern bookingDurationPattern);
    }
}
