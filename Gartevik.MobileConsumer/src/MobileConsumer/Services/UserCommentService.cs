/*
 * Typed data service for UserComment records whose one added method saves a comment through the
 * base Insert.
 */
using System;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
   public class UserCommentService : BaseDataService_V2<UserComment>, IUserCommentService
    {
        public UserCommentService(IRequestProvider requestProvider) : base(requestProvider)
        {

        }

        public async Task<UserComment> InsertOrUpdate(UserComment item)
        {
            try
            {
                // Calls only base Insert and returns the UserComment it yields; failures are
                // logged and rethrown.
                return await base.Insert<UserComment>(item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

    }
}
