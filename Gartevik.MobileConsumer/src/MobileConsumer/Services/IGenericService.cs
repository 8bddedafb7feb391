/*
 * Declares generic reads whose model type is the type argument, so one service can fetch any
 * model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Reads any model by its type name (or a module name) from api/genericv2.
    /// </summary>
    public interface IGenericService
    {
        Task<T> GetItemLiveAsync<T>(int id);
        Task<List<T>> GetItemsLiveAsync<T>() where T : new();
        Task<List<T>> GetItemsLiveAsync<T>(string module) where T : new();
        /// <summary>
        /// Paging, field selection and sort are all optional and default to null or an empty
        /// string.
        /// </summary>
        Task<List<T>> GetItemsLiveAsync_WithParams<T>(int? per_page = null, int? page = null, string fields = "", string sort_by = "", ApiSortOrder? sort_order = null) where T : new();
        /// <summary>
        /// The search form adds a criteria string, an optional module name, and includeInactive,
        /// which is false by default.
        /// </summary>
        Task<List<T>> GetItemsLiveAsync_Search<T>(string criteria, int? per_page = null, int? page = null, string fields = "", string sort_by = "", ApiSortOrder? sort_order = null, string moduleName = "", bool includeInactive = false) where T : new();
    }
}
