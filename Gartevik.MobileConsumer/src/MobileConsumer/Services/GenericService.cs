/*
 * Builds request addresses under api/genericv2 from the configured connection string and either
 * the model type's name or a given module name, then fetches models through the shared request
 * provider. Single-item reads always ask for a token, while every list read goes through one
 * private helper that uses DefaultRequireToken, which starts as true. The paged and search
 * variants add per_page, page, fields, sort_by and sort_order in that fixed order, and search also
 * builds a criteria expression. Each method logs any exception before rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Reads any model by type name from the genericv2 api, so the model class name must match the
    /// server module name.
    /// </summary>
    public class GenericService : IGenericService
    {
        public readonly IRequestProvider _requestProvider;
        private const string _apiUrlBase = "api/genericv2";
        public readonly bool IsLocalData;

        /// <summary>
        /// Read by every list call, so changing it affects all later list requests from this
        /// instance but not GetItemLiveAsync.
        /// </summary>
        public bool DefaultRequireToken { get; set; }

        public GenericService(IRequestProvider requestProvider)
        {
            this._requestProvider = requestProvider;
            // Token use is on by default, so list reads need a token unless the property is
            // changed.
            this.DefaultRequireToken = true;
        }

        /// <summary>
        /// The address is built from the connection string, the base path, the type name and the id
        /// as separate segments, so T's name picks the server module.
        /// </summary>
        public async Task<T> GetItemLiveAsync<T>(int id)
        {
            try
            {
                // The api answers a single id with a list, and only its first element is kept; a
                // null or empty list gives default(T).
                string uri = Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, _apiUrlBase, typeof(T).Name, string.Format("{0}", id));
                T returnResult = default;
                // The token flag is fixed to true here rather than taken from DefaultRequireToken.
                List<T> items = await this._requestProvider.GetAsync<List<T>>(uri, true);
                if (items != null)
                    returnResult = items.FirstOrDefault();
                return returnResult;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Uses T's name as the module and adds no query string, so the server's default paging and
        /// sorting apply.
        /// </summary>
        public async Task<List<T>> GetItemsLiveAsync<T>() where T : new()
        {
            try
            {
                return await this.GetItemsLiveAsync_Internal<T>(Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, _apiUrlBase, typeof(T).Name));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lets the module differ from T's name, for example when the server module name does not
        /// match the model class.
        /// </summary>
        public async Task<List<T>> GetItemsLiveAsync<T>(string module) where T : new()
        {
            try
            {
                // A null module becomes an empty segment, which asks for the base genericv2 path.
                return await this.GetItemsLiveAsync_Internal<T>(Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, _apiUrlBase, module ?? ""));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Every parameter is optional. For example, per_page 20 and sort_by "Name" give
        /// "?per_page=20&amp;sort_by=Name", and page, fields and sort_order are left out.
        /// </summary>
        public async Task<List<T>> GetItemsLiveAsync_WithParams<T>(
          int? per_page = null,
          int? page = null,
          string fields = "",
          string sort_by = "",
          ApiSortOrder? sort_order = null)
          where T : new()
        {
            try
            {
                string uri = Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, _apiUrlBase, typeof(T).Name);
                // separator is "?" before the first parameter that is present, then
                // "&" for every later one. With no parameters the uri is left bare.
                string separator = "?";
                string queryString = "";
                if (per_page.HasValue)
                {
                    queryString += separator + string.Format("per_page={0}", per_page);
                    separator = "&";
                }
                if (page.HasValue)
                {
                    queryString += separator + string.Format("page={0}", page);
                    separator = "&";
                }
                if (!string.IsNullOrEmpty(fields))
                {
                    // Fields and sort_by are appended exactly as given.
                    queryString = queryString + separator + "fields=" + fields;
                    separator = "&";
                }
                if (!string.IsNullOrEmpty(sort_by))
                {
                    queryString = queryString + separator + "sort_by=" + sort_by;
                    separator = "&";
                }
                if (sort_order.HasValue)
                {
                    // The sort order is written by its enum name, e.g. sort_order=Ascending, not
                    // by its number.
                    queryString += separator + string.Format("sort_order={0}", sort_order);
                    separator = "&";
                }
                return await this.GetItemsLiveAsync_Internal<T>(uri + queryString);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Queries the module's search endpoint. Paging, fields and sorting work as in
        /// GetItemsLiveAsync_WithParams.
        /// </summary>
        public async Task<List<T>> GetItemsLiveAsync_Search<T>(
          string criteria,
          int? per_page = null,
          int? page = null,
          string fields = "",
          string sort_by = "",
          ApiSortOrder? sort_order = null,
          string moduleName = "",
          bool includeInactive = false)
          where T : new()
        {
            try
            {
                // An empty or null module name falls back to T's name, as in the other reads.
                if (string.IsNullOrEmpty(moduleName))
                    moduleName = typeof(T).Name;
                string uri = Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, _apiUrlBase, moduleName, "search");
                string criteriaValue = "";
                // Inactive rows are filtered out by default; with includeInactive and no criteria
                // the criteria value is empty.
                if (!includeInactive)
                    criteriaValue = "IsActive:equals:1";
                // The caller's criteria is wrapped in brackets and joined to the active filter.
                // For example, "Name:equals:X" becomes "IsActive:equals:1:and:(Name:equals:X)" by
                // default, or "(Name:equals:X)" when includeInactive is true.
                if (!string.IsNullOrEmpty(criteria))
                    criteriaValue = string.IsNullOrEmpty(criteriaValue) ? "(" + criteria + ")" : criteriaValue + ":and:(" + criteria + ")";
                // Criteria is always the first parameter, so the others below can always be joined
                // with "&".
                string requestUri = uri + "?" + "criteria=" + criteriaValue;
                string separator = "&";
                if (per_page.HasValue)
                    requestUri += separator + string.Format("per_page={0}", per_page);
                if (page.HasValue)
                    requestUri += separator + string.Format("page={0}", page);
                if (!string.IsNullOrEmpty(fields))
                    requestUri = requestUri + separator + "fields=" + fields;
                if (!string.IsNullOrEmpty(sort_by))
                    requestUri = requestUri + separator + "sort_by=" + sort_by;
                if (sort_order.HasValue)
                    requestUri += separator + string.Format("sort_order={0}", sort_order);
                return await this.GetItemsLiveAsync_Internal<T>(requestUri);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Each public list method wraps this call in its own try block, so a failure here is
        /// logged once here and again by the caller.
        /// </summary>
        private async Task<List<T>> GetItemsLiveAsync_Internal<T>(string uri) where T : new()
        {
            try
            {
                // Every list read goes through here, so DefaultRequireToken decides token use for
                // all of them.
                return await this._requestProvider.GetAsync<List<T>>(uri, this.DefaultRequireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Passing true to Obsolete makes any call to this method a compile error. The
        /// DefaultRequireToken setter stays open for the same change.
        /// </summary>
        [Obsolete("This method is deprecated, please use dedicated service/controller instead.", true)]
        public void SetTokenRequired(bool required)
        {
            try
            {
                this.DefaultRequireToken = required;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
