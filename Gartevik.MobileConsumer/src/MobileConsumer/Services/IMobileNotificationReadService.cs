using System.Threading.Tasks;
using Gartevik.Core.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Marks an alert as read by the consumer.
    /// </summary>
    public interface IMobileNotificationReadService
    {
        Task<MobileNotificationRead> Insert(MobileNotificationRead item);
    }
}
