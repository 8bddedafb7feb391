using System.Collections.Generic;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The booking duration patterns a service can be given.
    /// </summary>
    public interface ISystemDurationPatternService
    {
        List<SystemDurationPattern> GetAll();
    }
}
