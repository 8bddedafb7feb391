/*
 * Sends CRUD requests for one model type T to a REST API and reads the responses back. Every URI
 * except GetRecord(int)'s starts from the connection string that App.SettingsService holds at call
 * time, plus the route "api/{name}", and goes out through the injected IRequestProvider. Overloads
 * with a second type parameter either change the type the response is read as or add that type's
 * name as an extra route segment. All list reads build their query string in
 * GetItemsLiveAsync_Internal. Each method logs any exception through ExceptionHandler and then
 * rethrows it, so a failure in a nested call is logged once at each level it passes through.
 */
using Gartevik.Shared.Enumerations;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Core.Exceptions;
using Gartevik.Models;
using Gartevik.MobileConsumer.ViewModels;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Generic base class. Derived services fix T and add their own endpoints on top of these
    /// shared routes.
    /// </summary>
    public class BaseDataService_V2<T>
    {
        /// <summary>
        /// Public so derived services can send requests to URIs they build themselves.
        /// </summary>
        public readonly IRequestProvider _requestProvider;
        /// <summary>
        /// The relative route that every URI built in this class starts from, after the connection
        /// string.
        /// </summary>
        public readonly string ApiUrlBase;
        /// <summary>
        /// Passed as the token flag to every request made in this class. Derived methods may pass
        /// their own value instead.
        /// </summary>
        public readonly bool DefaultRequireToken;

        public BaseDataService_V2(IRequestProvider requestProvider, string overrideName = "", bool defaultRequireToken = true)
        {
            _requestProvider = requestProvider;
            // Only the empty string triggers the default. A null override is not equal to "", and
            // interpolation renders null as nothing, so null gives the route "api/". With T =
            // BookingItem and no override, the route is "api/BookingItem".
            if (overrideName == "")
            {
                overrideName = typeof(T).Name;
            }

            ApiUrlBase = $"api/{overrideName}";
            DefaultRequireToken = defaultRequireToken;
        }

        public virtual async Task<T> Insert(T item)
        {
            try
            {
                // The connection string is read on each call, so a change to the settings applies
                // to the next request.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase);
                return await _requestProvider.PostAsync<T>(uri, item, "", DefaultRequireToken);
            }
            catch (Exception ex)
            {
                // Logs the exception and rethrows it, so callers still get the failure.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<TResult> Insert<TResult>(T item)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase );
                // Uses the same route as Insert(T), but reads the response as TResult instead of
                // T.
                return await _requestProvider.PostAsync<TResult, T>(uri, item, "", DefaultRequireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<TResult> Insert<TResult, TParameter>(TParameter item)
        {
            try
            {
                // The payload type's name becomes an extra route segment. For example, a parameter
                // type named Search on the BookingItem service posts to api/BookingItem/Search.
                string name = typeof(TParameter).Name;
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, name);
                return await _requestProvider.PostAsync<TResult, TParameter>(uri, item, "", DefaultRequireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<T> Update(T item)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase);
                // The PUT goes to the base route with no id in the URI. The item in the body is
                // the only thing that identifies the record.
                return await _requestProvider.PutAsync(uri, item, "", DefaultRequireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<TResult> Update<TResult>(T item)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase );
                return await _requestProvider.PutAsync<TResult, T>(uri, item, "", DefaultRequireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<T> GetRecord(Guid guid)
        {
            try
            {
                // The Guid is written with its default ToString format as the last route segment.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, $"{guid}");
                // The response is read as a list and its first entry is returned. A null or empty
                // list gives default(T), which is null for reference types.
                var results = await _requestProvider.GetAsync<List<T>>(uri, DefaultRequireToken);
                if (results != null && results.Count > 0)
                    return results[0];
                return default(T);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<T> GetRecord(int id)
        {
            try
            {
                // Does not use ApiUrlBase, DefaultRequireToken or _requestProvider. It resolves
                // IGenericService through ViewModelLocator on each call, so the route and token
                // handling are decided there.
                return await ViewModelLocator.Resolve<IGenericService>().GetItemLiveAsync<T>(id);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<List<T>> Get(int? per_page = null, Int32? page = null, string fields = "",
           string sort_by = "", ApiSortOrder? sort_order = null, string additionalCriteria = "")
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase );
                // Paging, sorting and criteria are passed through unchanged to the shared query
                // builder.
                return await GetItemsLiveAsync_Internal<T>(uri, per_page, page, fields, sort_by, sort_order, additionalCriteria);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<List<TResult>> Get<TResult>(int? per_page = null, Int32? page = null, string fields = "",
           string sort_by = "", ApiSortOrder? sort_order = null, string additionalCriteria = "")
        {
            try
            {
                // The result type's name is added as a sub-route, so a different result type is
                // read from api/{name}/{TResult name}.
                string name = typeof(TResult).Name;
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, name);
                return await GetItemsLiveAsync_Internal<TResult>(uri, per_page, page, fields, sort_by, sort_order, additionalCriteria);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<T> Delete(Guid guid)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, $"{guid}");
                return await _requestProvider.DeleteAsync<T>(uri, DefaultRequireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<TResult> Delete<TResult>(Guid guid)
        {
            try
            {
                string model = typeof(TResult).Name;
                // Segments are joined in the order: base route, model type name, guid.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, model, $"{guid}");
                return await _requestProvider.DeleteAsync<TResult>(uri, DefaultRequireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Appends the parameters in a fixed order: per_page, page, fields, sort_by, sort_order,
        /// additionalCriteria. Null or empty values are skipped.
        /// </summary>
        private async Task<List<TResult>> GetItemsLiveAsync_Internal<TResult>(string baseUri, int? per_page = null, Int32? page = null, string fields = "",
           string sort_by = "", ApiSortOrder? sort_order = null, string additionalCriteria = "")
        {
            try
            {
                // The first parameter appended gets "?" and every later one gets "&". For example,
                // per_page=20 and sort_by "Name" give "?per_page=20&sort_by=Name".
                string separator = "?";
                string queryString = "";
                if (per_page != null)
                {
                    queryString += $"{separator}per_page={per_page}";
                    separator = "&";
                }

                if (page != null)
                {
                    queryString += $"{separator}page={page}";
                    separator = "&";
                }

                if (!String.IsNullOrEmpty(fields))
                {
                    // fields and sort_by are appended exactly as given, with no encoding, so
                    // callers must pass text that is already safe in a URL.
                    queryString += $"{separator}fields=" + fields;
                    separator = "&";
                }

                if (!String.IsNullOrEmpty(sort_by))
                {
                    queryString += $"{separator}sort_by=" + sort_by;
                    separator = "&";
                }

                if (sort_order != null)
                {
                    // Interpolation writes the enum value as its member name.
                    queryString += $"{separator}sort_order={sort_order}";
                    separator = "&";
                }

                if (!String.IsNullOrEmpty(additionalCriteria))
                {
                    // additionalCriteria must already be "key=value" pairs joined with "&". It is
                    // appended last, after a single separator.
                    queryString += $@"{separator}{additionalCriteria}";
                    separator = "&";
                }

                // queryString is empty when every parameter is absent, and baseUri is then
                // combined with the empty string.
                string uri = UriHelper.CombineUri(baseUri, queryString);
                return await _requestProvider.GetAsync<List<TResult>>(uri, DefaultRequireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
