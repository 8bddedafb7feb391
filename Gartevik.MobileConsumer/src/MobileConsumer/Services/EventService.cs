/*
 * Fetches event slots for a date range from the GetSlots endpoint. It builds the URI from the
 * configured API connection string, the service's ApiUrlBase (or an empty string when that is
 * null) and the query parameters, then issues a GET through the inherited request provider.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class EventService : BaseDataService_V2<Event>, IEventService
    {
        public EventService(IRequestProvider requestProvider)
          : base(requestProvider, "", true)
        {
        }

        public async Task<List<Event>> GetSlotsAsync(
          int bookingItemID,
          DateTimeOffset dateFrom,
          DateTimeOffset dateTo,
          bool showAllEvents = false)
        {
            try
            {
                string uri = Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, this.ApiUrlBase ?? "", "/GetSlots", "?" + string.Format("{0}={1}&{2}={3}", "dateFrom", dateFrom.ToHttpParameterDateTime(false), "dateTo", dateTo.ToHttpParameterDateTime(false)));
                // With showAllEvents true, bookingItemID is ignored and no booking item filter is
                // sent; otherwise bookingItemID 5 appends "&bookingItemID=5".
                if (!showAllEvents)
                    uri += string.Format("&{0}={1}", "bookingItemID", bookingItemID);
                return await this._requestProvider.GetAsync<List<Event>>(uri, true);
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so callers still receive it.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
