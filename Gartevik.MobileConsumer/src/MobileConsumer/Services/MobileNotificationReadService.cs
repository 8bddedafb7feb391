using Gartevik.Core.Models;
using Gartevik.Core.Services;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Read marks of alerts (api/MobileNotificationRead); uses the base service's Insert.
    /// </summary>
    public class MobileNotificationReadService : BaseDataService_V2<MobileNotificationRead>, IMobileNotificationReadService
    {
        public MobileNotificationReadService(IRequestProvider requestProvider) : base(requestProvider)
        {
        }
    }
}
