using System;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The consumer's comments on articles.
    /// </summary>
    public interface IUserCommentService
    {
        Task<UserComment> InsertOrUpdate(UserComment item);
        Task<UserComment> Delete(Guid guid);
    }
}
