/*
 * Declares the one membership read, which MembershipService fills with the age groups and their
 * prices.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Memberships the licence offers.
    /// </summary>
    public interface IMembershipService
    {
        Task<List<Membership>> GetAllAsync_WithAgeGroupsAndPrices(bool onlyActive);
    }
}
