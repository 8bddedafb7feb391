/*
 * Declares the outlet calls: one paged, sorted list filtered by category, search text and
 * favourites, adding and removing favourites, reading business hours and saving an outlet.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Tenant outlets (venues): search, favourites, business hours and the pro user's edits.
    /// </summary>
    public interface ITenantOutletService
    {
        Task<List<TenantOutlet>> GetAsync(int? categoryID = null, string search = null, bool favoritesOnly = false, int? per_page = null, int? page = null, string sort_by = "", ApiSortOrder? sort_order = null);
        /// <summary>
        /// Both favourite calls send a ConsumerFavoriteTenantOutlet and return one.
        /// </summary>
        Task<ConsumerFavoriteTenantOutlet> AddFavoritesAsync(ConsumerFavoriteTenantOutlet param);
        Task<ConsumerFavoriteTenantOutlet> RemoveFavoritesAsync(ConsumerFavoriteTenantOutlet param);
        Task<List<Occurrence>> GetBusinessHoursAsync(int tenantOutletID);
        Task<TenantOutlet> Update(TenantOutlet item);
    }
}
