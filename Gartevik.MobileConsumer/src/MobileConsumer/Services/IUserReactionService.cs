using System;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The consumer's reactions (likes) on articles.
    /// </summary>
    public interface IUserReactionService
    {
        Task<UserReaction> InsertOrUpdate(UserReaction item);
        Task<UserReaction> Delete(Guid guid);
    }
}
