using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Requests to become a member.
    /// </summary>
    public interface IMemberRequestService
    {
        Task<TResult> Insert<TResult>(MemberRequest item);
    }
}
