using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Age groups of the memberships.
    /// </summary>
    public interface IMembershipAgeGroupService
    {
        Task<List<MembershipAgeGroup>> GetAllAsync();
    }
}
