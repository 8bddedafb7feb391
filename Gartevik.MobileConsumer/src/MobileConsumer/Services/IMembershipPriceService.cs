using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Prices of the membership age groups.
    /// </summary>
    public interface IMembershipPriceService
    {
        Task<List<MembershipPrice>> GetAllAsync();
    }
}
