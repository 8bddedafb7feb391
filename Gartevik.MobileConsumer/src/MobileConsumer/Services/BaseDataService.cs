/*
 * Generic data service that keeps a local SQLite table of T in step with a REST endpoint named by
 * ApiUrlBase. Reads normally come from the local table. GetItemsAsync with forceRefresh first
 * sends rows reported by GetItemsNotSyncedAsync to the server through InsertRangeLiveAsync. It
 * then lets DownloadItemsAsync fetch the full server list with GetItemsLiveAsync and rewrite the
 * table in one transaction. Live calls build routes from the settings' API connection string plus
 * ApiUrlBase. When UseMockData is set, live reads return MockItems instead of calling the server.
 * Every method with a catch block logs and rethrows, except UploadAllPending.
 */
using SQLite;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace Gartevik.MobileConsumer.Services
{
    public partial class BaseDataService<T> where T : new()
    {
        /// <summary>
        /// Public, so derived services such as the notification installation service can post to
        /// their own routes with it.
        /// </summary>
        public readonly IRequestProvider _requestProvider;
        /// <summary>
        /// Relative route for this entity. Live methods put it after ApiConnectionString, adding
        /// "/Range" for bulk upload and the id as a segment for single reads.
        /// </summary>
        public readonly string ApiUrlBase;
        /// <summary>
        /// When true, successful live inserts hand the sent items and the server's results to
        /// UpdateLocalItemsAfterSync.
        /// </summary>
        public readonly bool IsLocalData;
        /// <summary>
        /// The constructor overwrites this true initialiser with its own parameter, which defaults
        /// to false. Mock mode is therefore on only when a caller asks for it or sets the field
        /// later.
        /// </summary>
        public bool UseMockData = true;
        /// <summary>
        /// Never assigned in this class, so it stays null until something sets it. Until then the
        /// list-returning mock paths return null.
        /// </summary>
        public List<T> MockItems;

        public BaseDataService(IRequestProvider requestProvider, string apiUrlBase, bool isLocalData = false, bool useMockData = false)
        {
            _requestProvider = requestProvider;
            ApiUrlBase = apiUrlBase;
            IsLocalData = isLocalData;
            UseMockData = useMockData;
        }

        /// <summary>
        /// End user to call this for a single table
        /// </summary>
        public virtual async Task<List<T>> GetItemsAsync(bool forceRefresh = false, Expression<Func<T, bool>> whereClauses = null)
        {
            try
            {
                // Without forceRefresh, or while offline, this is a plain local read with no
                // network traffic.
                if (forceRefresh && Functions.IsInternetAvailable(false))
                {
                    // Uploads pending rows, then replaces the whole local table with the server
                    // data before the local read below.
                    await UploadAllPendingAsync();
                    await DownloadItemsAsync(true);
                }

                // The read always comes from the local table, even after a refresh. The
                // whereClauses filter is therefore applied by SQLite, not to the downloaded list.
                return await GetItemsLocalAsync(whereClauses);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// End user to call this for a single table
        /// </summary>
        public virtual async Task<List<T>> GetItemsLocalAsync(Expression<Func<T, bool>> whereClauses = null)
        {
            try
            {
                // sqlite-net turns the expression into a SQL WHERE clause, so the predicate can
                // use only members and operators it can translate. A null filter returns every
                // row.
                var query = App.LocalDatabase.ConnectionAsync.Table<T>();
                if (whereClauses != null)
                {
                    query = query.Where(whereClauses);
                }

                return await query.ToListAsync();
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Blocking twin of GetItemsLocalAsync, using the synchronous connection with the same
        /// filter handling.
        /// </summary>
        public virtual List<T> GetItemsLocal(Expression<Func<T, bool>> whereClauses = null)
        {
            try
            {
                var query = App.LocalDatabase.Connection.Table<T>();
                if (whereClauses != null)
                {
                    query = query.Where(whereClauses);
                }

                return query.ToList();
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// End user to call this for a single table
        /// </summary>
        public virtual async Task<List<T>> GetItemsLiveAsync()
        {
            try
            {
                if (UseMockData)
                {
                    await Task.Delay(1000);
                    return MockItems;
                }

                // GET on the collection route; true is passed as the token-required flag, matching
                // the default of GetItemsLiveAsync_WithParams.
                string fullRoute = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "");
                return await _requestProvider.GetAsync<List<T>>(fullRoute, true);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Overload that passes true for isTokenRequired.
        /// </summary>
        public virtual async Task<List<T>> GetItemsLiveAsync_WithParams(string uri, params string[] parameters)
        {
            try
            {
                return await GetItemsLiveAsync_WithParams(uri, true, parameters);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Unlike GetItemsLiveAsync, uri is used as given, with no API base or ApiUrlBase in front,
        /// so callers pass the full route.
        /// </summary>
        public virtual async Task<List<T>> GetItemsLiveAsync_WithParams(string uri, bool isTokenRequired, params string[] parameters)
        {
            try
            {
                if (UseMockData)
                {
                    await Task.Delay(1000);
                    return MockItems;
                }
                // Each parameter becomes one path segment, in order. An empty string is sent as
                // the literal segment "null", so later segments keep their positions. Example:
                // parameters "5" and "" append "5" and then "null".
                foreach (string param in parameters)
                {
                    if (param.Length > 0)
                    {
                        uri = UriHelper.CombineUri(uri, param);
                    }
                    else
                    {
                        uri = UriHelper.CombineUri(uri, "null");
                    }
                }


                return await _requestProvider.GetAsync<List<T>>(uri, isTokenRequired);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Do not call this from within the viewmodel, this method is called by GetItemsAsync and should be overridden for custom parameters
        /// Empty table and download updated data from the server.
        /// End user to call this for a single table
        /// </summary>
        public virtual async Task<List<T>> DownloadItemsAsync(bool clearExisting = true)
        {
            try
            {
                // A null reply leaves the local table untouched. An empty list still empties it
                // when clearExisting is true, because the table is dropped before the zero
                // inserts.
                List<T> liveData = await GetItemsLiveAsync();
                if (liveData != null)
                {
                    await InsertRangeLocalAsync(liveData, clearExisting);
                }

                return liveData;
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        public virtual T GetItemLocal(Guid guid)
        {
            try
            {
                // Find looks the row up by primary key and returns null when no row matches.
                return App.LocalDatabase.Connection.Find<T>(guid);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// To retrieve a record from the server
        /// </summary>
        public virtual async Task<T> GetItemLiveAsync(int id)
        {
            try
            {
                if (UseMockData)
                {
                    // Mock mode returns the first mock item whatever the id. This is the only mock
                    // path without the one-second delay.
                    return MockItems.FirstOrDefault();
                }
                // Example: id 42 gives ApiConnectionString, ApiUrlBase and "42" combined as
                // segments.
                string fullRoute = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", $"{id}");
                return await _requestProvider.GetAsync<T>(fullRoute, true);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// To retrieve a record from the server
        /// </summary>
        public virtual async Task<T> GetItemLiveAsync_WithParams(string uri, params string[] parameters)
        {
            try
            {
                if (UseMockData)
                {
                    await Task.Delay(1000);
                    return MockItems.FirstOrDefault();
                }

                foreach (string param in parameters)
                {
                    if (param.Length > 0)
                    {
                        uri = UriHelper.CombineUri(uri, param);
                    }
                    else
                    {
                        uri = UriHelper.CombineUri(uri, "null");
                    }
                }

                return await _requestProvider.GetAsync<T>(uri, true);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Pass a list from the server to the local table
        /// </summary>
        public virtual async Task InsertRangeLocalAsync(List<T> items, bool clearExisting = false)
        {
            try
            {
                // Drop, create and insert run in one transaction. If an insert fails, the drop is
                // rolled back and the previous rows stay.
                await App.LocalDatabase.ConnectionAsync.RunInTransactionAsync(tran =>
                {
                    if (clearExisting)
                    {
                        tran.DropTable<T>();
                        tran.CreateTable<T>();
                    }
                    // These are plain inserts, so a duplicate primary key in items throws and
                    // rolls back the whole batch.
                    tran.InsertAll(items, true);
                });
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Insert or replace a single item in the local table
        /// </summary>
        public virtual async Task InsertOrReplaceItemLocalAsync(T item)
        {
            try
            {
                // Replaces any row with the same primary key. InsertItemLocalAsync below throws on
                // a duplicate key instead.
                await App.LocalDatabase.ConnectionAsync.InsertOrReplaceAsync(item);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        public virtual async Task InsertItemLocalAsync(T item)
        {
            try
            {
                await App.LocalDatabase.ConnectionAsync.InsertAsync(item);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Pass a model and check if its guid already exists in the server. if existing, update it otherwise insert new
        /// </summary>
        public virtual async Task<T> InsertOrUpdateItemLiveAsync(T item)
        {
            try
            {
                // Mock mode echoes the item back after a one-second delay and does not touch the
                // local table.
                if (UseMockData)
                {
                    await Task.Delay(1000);
                    return item;
                }

                string fullRoute = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "");
                T result = await _requestProvider.PostAsync<T>(fullRoute, item, "", true);

                // The sent item and the server's copy are passed together so the local row can be
                // reconciled. The step is skipped for services that keep no local data.
                if (result != null && IsLocalData)
                {
                    UpdateLocalItemsAfterSync(
                        new List<T> { item },
                        new List<T> { result });
                }

                return result;
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        public virtual async Task<List<T>> InsertRangeLiveAsync(List<T> items)
        {
            try
            {
                // This method has no mock branch, so it posts to the server even when UseMockData
                // is true.
                string fullRoute = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase + "/Range");
                List<T> results = await _requestProvider.PostAsync<List<T>>(fullRoute, items, "", true);
                // A null or empty result skips the local write-back; both branches return results
                // unchanged.
                if (results != null && results.Count > 0 && IsLocalData)
                {
                    UpdateLocalItemsAfterSync(items, results);
                    return results;
                }
                return results;
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        public virtual async Task DeleteAllLocalAsync()
        {
            try
            {
                // Dropping and recreating the table empties it and rebuilds it from T's current
                // mapping.
                await App.LocalDatabase.ConnectionAsync.RunInTransactionAsync(tran =>
                {
                    tran.DropTable<T>();
                    tran.CreateTable<T>();
                });
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        public virtual async Task<List<T>> UploadAllPendingAsync()
        {
            try
            {
                // A null return means offline, or that GetItemsNotSyncedAsync gave null. An empty
                // list means online with nothing pending.
                if (Functions.IsInternetAvailable(false))
                {
                    List<T> items = await GetItemsNotSyncedAsync();

                    if (items != null && items.Count > 0)
                    {
                        // All pending rows go up in one bulk request. Its results drive the local
                        // write-back when IsLocalData is set.
                        return await InsertRangeLiveAsync(items);
                    }
                    return items;
                }
                return null;
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// async void wrapper: errors cannot reach the caller, so they are logged here and not
        /// rethrown.
        /// </summary>
        public virtual async void UploadAllPending()
        {
            try
            {
                await UploadAllPendingAsync();
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
            }
        }
    }
}
