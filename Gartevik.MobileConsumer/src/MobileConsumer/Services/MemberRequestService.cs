/*
 * Exposes MemberRequest data only through inherited BaseDataService_V2 operations, adding nothing
 * beyond its constructor.
 */
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class MemberRequestService : BaseDataService_V2<MemberRequest>, IMemberRequestService
    {
        public MemberRequestService(IRequestProvider requestProvider)
          : base(requestProvider, "", false)
        {
        }
    }
}
