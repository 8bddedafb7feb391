using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.Shared.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Sends the consumer's request to delete their account.
    /// </summary>
    public interface IConsumerMemberDeleteService
    {
        Task<ConsumerMemberDelete_InsertResult> Submit(ConsumerMemberDelete item);
    }
}
