using System.Collections.Generic;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Default weekly business hours, open or closed.
    /// </summary>
    public interface IOccurrenceService
    {
        List<Occurrence> GetDefaultBusinessHours();
        List<Occurrence> GetDefaultBusinessHoursClosed();
    }
}
