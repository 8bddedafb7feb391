using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The consumer's answer (going or not going) to an event.
    /// </summary>
    public interface IEventAttendanceService
    {
        Task<EventAttendance> InsertOrUpdate(EventAttendance item);
    }
}
