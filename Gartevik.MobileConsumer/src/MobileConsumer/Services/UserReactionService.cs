using System;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The consumer's reactions on articles (api/UserReaction); a like is removed with the base
    /// service's Delete(Guid).
    /// </summary>
    public class UserReactionService : BaseDataService_V2<UserReaction>, IUserReactionService
    {
        public UserReactionService(IRequestProvider requestProvider) : base(requestProvider)
        {
        }

        /// <summary>
        /// Like UserCommentService, this always posts; the server answers with the stored
        /// reaction.
        /// </summary>
        public async Task<UserReaction> InsertOrUpdate(UserReaction item)
        {
            try
            {
                return await base.Insert<UserReaction>(item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
