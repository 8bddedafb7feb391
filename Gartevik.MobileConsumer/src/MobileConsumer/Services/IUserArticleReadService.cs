using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Marks articles as read by the consumer.
    /// </summary>
    public interface IUserArticleReadService
    {
        Task<UserArticleRead> Insert(UserArticleRead item);
    }
}
