/*
 * Typed data service for UserArticleRead records that adds nothing to the BaseDataService_V2
 * behaviour it inherits.
 */
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
   public class UserArticleReadService : BaseDataService_V2<UserArticleRead>, IUserArticleReadService
    {
        public UserArticleReadService(IRequestProvider requestProvider) : base(requestProvider)
        {

        }
    }
}
