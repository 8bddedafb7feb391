/*
 * Reads and changes tenant outlets for the current consumer through the shared data service and
 * its request provider. GetAsync builds a search string from the stored ConsumerID and optional
 * filters and hands it to the base Get. The favourite and business-hours calls build their own URL
 * from the stored ApiConnectionString and ApiUrlBase and call the request provider directly. Each
 * of the four query methods logs any exception and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.Services
{
    public class TenantOutletService : BaseDataService_V2<TenantOutlet>, ITenantOutletService
    {
        public TenantOutletService(IRequestProvider requestProvider) : base(requestProvider)
        {

        }
        /// <summary>
        /// The filter always starts with the stored ConsumerID, which is 0 for a guest. That makes
        /// the length checks always true, so each later filter is joined with "&amp;".
        /// </summary>
        public async Task<List<TenantOutlet>> GetAsync(int? categoryID = null, string search = null, bool favoritesOnly = false, int? per_page = null, int? page = null, string sort_by = "", ApiSortOrder? sort_order = null)
        {
            try
            {
                // ConsumerID is read at call time, so a login or logout between calls changes
                // which consumer's outlets come back.
                var searchString = $"consumerID={App.SettingsService.ConsumerID}";
                if (categoryID.HasValue)
                {
                    if (searchString.Length > 0)
                    {
                        searchString += "&";
                    }
                    // With consumer 12, categoryID 4, search "spa" and favoritesOnly true, the
                    // string becomes consumerID=12&categoryID=4&search=spa&favoritesOnly=true.
                    searchString += $"categoryID={categoryID}";
                   
                }
                if (!string.IsNullOrEmpty(search))
                {
                    if (searchString.Length > 0)
                    {
                        searchString += "&";
                    }
                    // The search text is appended as-is with no escaping. An "&" or "=" inside it
                    // would split the query.
                    searchString += "search=" + search;
                }

                // When favoritesOnly is false, no term is sent at all, rather than
                // favoritesOnly=false.
                if (favoritesOnly)
                {
                    if (searchString.Length > 0)
                    {
                        searchString += "&";
                    }
                    searchString += "favoritesOnly=true";
                }
                // sort_by and sort_order are forwarded unchanged. With the defaults, an empty
                // sort_by and a null sort_order, this method requests no sort.
                return await base.Get(per_page, page, "", sort_by, sort_order, searchString);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        public async Task<ConsumerFavoriteTenantOutlet> AddFavoritesAsync(ConsumerFavoriteTenantOutlet param)
        {
            try
            {
                // A null ApiUrlBase becomes an empty path segment, so the action is placed
                // directly under the API root.
                var uriString = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "AddFavorites");

                // Posts the favourite record to the AddFavorites action and returns the record
                // parsed from the response. The final true is passed in the same way by every
                // request made in this class.
                return await _requestProvider.PostAsync<ConsumerFavoriteTenantOutlet>(uriString, param, "", true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        public async Task<ConsumerFavoriteTenantOutlet> RemoveFavoritesAsync(ConsumerFavoriteTenantOutlet param)
        {
            try
            {
                // Builds the URL the same way as AddFavoritesAsync and differs only in the
                // RemoveFavorites action name, so both share one base path.
                var uriString = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "RemoveFavorites");

                return await _requestProvider.PostAsync<ConsumerFavoriteTenantOutlet>(uriString, param, "", true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        public async Task<List<Occurrence>> GetBusinessHoursAsync(int tenantOutletID)
        {
            try
            {
                var uriString = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "BusinessHours");
                // The query is appended after combining, because CombineUri builds only the path.
                uriString += $"?tenantOutletID={tenantOutletID}";
                // For outlet 15 the appended query is ?tenantOutletID=15, and the response body is
                // read as a list of Occurrence items.
                return await _requestProvider.GetAsync<List<Occurrence>>(uriString, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
