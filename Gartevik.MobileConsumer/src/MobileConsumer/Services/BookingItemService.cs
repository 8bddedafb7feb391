/*
 * Gets booking items and their related data from the API, using the generic base class with T =
 * BookingItem, so its routes sit under "api/BookingItem". Browse sends its filters through the
 * base Get as extra criteria. The other two methods build their own query strings and call the
 * request provider directly with a token required.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using System;
using Gartevik.Core.Exceptions;
using Gartevik.Models;
using Gartevik.Core.Extensions;

namespace Gartevik.MobileConsumer.Services
{
    public class BookingItemService : BaseDataService_V2<BookingItem>, IBookingItemService
    {
        public BookingItemService(IRequestProvider requestProvider)  : base(requestProvider)
        {
        }

        /// <summary>
        /// Builds "key=value" pairs only for the filters that are supplied and hands them to Get as
        /// additionalCriteria, which puts "?" in front. For example, outletCategoryID 3, no
        /// category and a date give "?outletCategoryID=3&amp;dateTimeOffset=…".
        /// </summary>
        public async Task<List<BookingItem>> Browse(int? outletCategoryID, int? bookingItemCategoryID, DateTimeOffset? dateTimeOffset) 
        {
            try
            {
                string urlAdditional = "";
                if (outletCategoryID != null)
                {
                    urlAdditional += $"outletCategoryID={outletCategoryID.Value}";
                }
                if (bookingItemCategoryID != null)
                {
                    // "&" is added only after an earlier pair, so the criteria never begin with a
                    // separator.
                    if (urlAdditional.Length > 0) urlAdditional += $"&";
                    urlAdditional += $"bookingItemCategoryID={bookingItemCategoryID.Value}";
                }
                if (dateTimeOffset != null)
                {
                    if (urlAdditional.Length > 0) urlAdditional += $"&";
                    // The ToHttpParameterDateTime extension decides how the date is written.
                    urlAdditional += $"dateTimeOffset=" + dateTimeOffset.Value.ToHttpParameterDateTime();
                }
                return await Get(additionalCriteria: urlAdditional);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<List<Occurrence>> GetOpeningHoursAsync(int bookingItemID)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "OpeningHours");
                // The query is appended to the URI directly instead of going through the base
                // query builder. The token flag is always true here, whatever DefaultRequireToken
                // holds.
                uri += $"?bookingItemID={bookingItemID}";
                return await _requestProvider.GetAsync<List<Occurrence>>(uri, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<BookingItemConsumerPriceResult> GetConsumerPrice(int bookingItemID, DateTimeOffset bookingDate, int consumerID )
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "OpeningHours");
                               // All three values are required and are appended inline, and
                               // bookingDate uses the same date formatting as Browse. The response
                               // is read as a single result object, not a list.
                               uri += $"?" +
                    $@"bookingItemID={bookingItemID}" +
                    $@"&bookingDate=" + bookingDate.ToHttpParameterDateTime() +
                    $@"&consumerID={consumerID}";

                return await _requestProvider.GetAsync<BookingItemConsumerPriceResult>(uri, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

    }
}
