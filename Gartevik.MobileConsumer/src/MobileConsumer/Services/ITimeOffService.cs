using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Time off of the pro user's outlet.
    /// </summary>
    public interface ITimeOffService
    {
        Task<List<TimeOff>> GetUpcomingAsync(int tenantOutletID);
        Task<TimeOff> Insert(TimeOff item);
        Task<TimeOff> Delete(Guid guid);
    }
}
