/*
 * Reads bookable slots for one booking item from the "api/BookingSlot" endpoint and returns the
 * list exactly as the server sends it. The hourly variant asks for a single day with the pattern
 * fixed to Hourly. The daily variant sends no date and uses whatever duration pattern the caller
 * passes. Both build a query string, call GET, and log and rethrow any failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core.Services;
using Gartevik.Core.Helpers;
using Gartevik.Core.Exceptions;
using Gartevik.Shared.Enumerations;
using Gartevik.Models;
using SystemDurationPattern = Gartevik.Shared.Enumerations.SystemDurationPattern;

namespace Gartevik.MobileConsumer.Services
{
    public class BookingSlotService : BaseDataService<BookingSlot>, IBookingSlotService
    {
        public BookingSlotService(IRequestProvider requestProvider) : base(requestProvider, "api/BookingSlot")
        {
        }

        public async Task<List<BookingSlot>> GetItemsLiveAsync_Hourly(int bookingItemID, DateTime date)
        {
            try
            {
                // date.Date drops the time of day and is formatted as year-month-day. Two
                // different times on the same day therefore request the same slots.
                var uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, $"{ApiUrlBase}?bookingItemID={bookingItemID}&date={date.Date.ToString("yyyy-MM-dd")}&bookingDurationPatternID={((int)SystemDurationPattern.Hourly)}");
                
                var data = await _requestProvider.GetAsync<List<BookingSlot>>(uri);
                
                return data;
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<List<BookingSlot>> GetItemsLiveAsync_Daily(int bookingItemID, SystemDurationPattern bookingDurationPattern)
        {
            try
            {
                // With no date parameter, the server decides which range of slots to return. The
                // pattern goes out as its integer enum value.
                var uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, $"{ApiUrlBase}?bookingItemID={bookingItemID}&bookingDurationPatternID={((int)bookingDurationPattern)}");

                var data = await _requestProvider.GetAsync<List<BookingSlot>>(uri);

                return data;
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
