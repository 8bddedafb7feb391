using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models.Base;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Synchronisation part of BaseDataService: which local rows still have to be uploaded, and
    /// how the local table takes the server's copies. Used only by services made with isLocalData.
    /// </summary>
    public partial class BaseDataService<T> where T : new()
    {
        /// <summary>
        /// Local rows that the server has not stored yet: a model without a server ID (ID 0). A
        /// type that is not a BaseModel has no ID, so all its rows are pending.
        /// </summary>
        public virtual async Task<List<T>> GetItemsNotSyncedAsync()
        {
            try
            {
                var items = await GetItemsLocalAsync();
                return items.Where(x => !(x is BaseModel model) || model.ID == 0).ToList();
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Replaces the uploaded local rows by the server's copies, in one transaction. Rows are
        /// matched by their primary key (the GUID of a BaseModel).
        /// </summary>
        public virtual void UpdateLocalItemsAfterSync(List<T> localItems, List<T> syncedItems)
        {
            try
            {
                App.LocalDatabase.Connection.RunInTransaction(() =>
                {
                    foreach (var item in localItems)
                    {
                        App.LocalDatabase.Connection.Delete(item);
                    }
                    foreach (var item in syncedItems)
                    {
                        App.LocalDatabase.Connection.InsertOrReplace(item);
                    }
                });
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }
    }
}
