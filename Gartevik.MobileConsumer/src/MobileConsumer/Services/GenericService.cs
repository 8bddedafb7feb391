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

        public bool DefaultRequireToken { get; set; }

        public GenericService(IRequestProvider requestProvider)
        {
            this._requestProvider = requestProvider;
            this.DefaultRequireToken = true;
        }

        public async Task<T> GetItemLiveAsync<T>(int id)
        {
            try
            {
                // The api answers a single id with a list, and only its first element is kept; a
                // null or empty list gives default(T).
                string uri = Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, "api/genericv2", typeof(T).Name, string.Format("{0}", (object)id));
                T returnResult = default;
                List<T> obj = await this._requestProvider.GetAsync<List<T>>(uri, true);
                if (obj != null)
                    returnResult = obj.FirstOrDefault<T>();
                return returnResult;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<List<T>> GetItemsLiveAsync<T>() where T : new()
        {
            try
            {
                return await this.GetItemsLiveAsync_Internal<T>(Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, "api/genericv2", typeof(T).Name));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<List<T>> GetItemsLiveAsync<T>(string module) where T : new()
        {
            try
            {
                // A null module becomes an empty segment, which asks for the base genericv2 path.
                return await this.GetItemsLiveAsync_Internal<T>(Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, "api/genericv2", module ?? ""));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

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
                string uri = Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, "api/genericv2", typeof(T).Name);
                // str1 holds the separator: "?" before the first parameter that is present, then
                // "&" for every later one. With no parameters the uri is left bare.
                string str1 = "?";
                string str2 = "";
                if (per_page.HasValue)
                {
                    str2 += str1 + string.Format("per_page={0}", (object)per_page);
                    str1 = "&";
                }
                if (page.HasValue)
                {
                    str2 += str1 + string.Format("page={0}", (object)page);
                    str1 = "&";
                }
                if (!string.IsNullOrEmpty(fields))
                {
                    str2 = str2 + str1 + "fields=" + fields;
                    str1 = "&";
                }
                if (!string.IsNullOrEmpty(sort_by))
                {
                    str2 = str2 + str1 + "sort_by=" + sort_by;
                    str1 = "&";
                }
                if (sort_order.HasValue)
                {
                    // The sort order is written by its enum name, e.g. sort_order=Ascending, not
                    // by its number.
                    str2 += str1 + string.Format("sort_order={0}", (object)sort_order);
                    str1 = "&";
                }
                string uri1 = uri + str2;
                return await this.GetItemsLiveAsync_Internal<T>(uri1);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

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
                if (string.IsNullOrEmpty(moduleName))
                    moduleName = typeof(T).Name;
                string uri = Core.Helpers.UriHelper.CombineUri(App.SettingsService.ApiConnectionString, "api/genericv2", moduleName, "search");
                string str1 = "?";
                string str2 = "";
                // Inactive rows are filtered out by default; with includeInactive and no criteria
                // the criteria value is empty.
                if (!includeInactive)
                    str2 = "IsActive:equals:1";
                if (!string.IsNullOrEmpty(criteria))
                    str2 = string.IsNullOrEmpty(str2) ? "(" + criteria + ")" : str2 + ":and:(" + criteria + ")";
                // Criteria is always the first parameter, so the others below can always be joined
                // with "&".
                string str3 = uri + str1 + "criteria=" + str2;
                string str4 = "&";
                if (per_page.HasValue)
                    str3 += str4 + string.Format("per_page={0}", (object)per_page);
                if (page.HasValue)
                    str3 += str4 + string.Format("page={0}", (object)page);
                if (!string.IsNullOrEmpty(fields))
                    str3 = str3 + str4 + "fields=" + fields;
                if (!string.IsNullOrEmpty(sort_by))
                    str3 = str3 + str4 + "sort_by=" + sort_by;
                if (sort_order.HasValue)
                    str3 += str4 + string.Format("sort_order={0}", (object)sort_order);
                string uri1 = str3;
                return await this.GetItemsLiveAsync_Internal<T>(uri1);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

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
