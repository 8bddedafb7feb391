using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Events: the sessions of a booking item between two dates, and the events consumers create.
    /// </summary>
    public interface IEventService
    {
        Task<List<Event>> GetSlotsAsync(int bookingItemID, DateTimeOffset dateFrom, DateTimeOffset dateTo, bool showAllEvents = false);
        Task<Event> Insert(Event item);
        Task<Event> GetRecord(int id);
    }
}
