/*
 * Declares reading and saving the signed-in consumer's profile and changing the password, each
 * answered with its own result type.
 */
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The signed-in consumer's profile and PIN.
    /// </summary>
    public interface IConsumerService
    {
        Task<Consumer> GetProfileAsync();
        Task<ConsumerUpdateProfileResult> UpdateProfileAsync(Consumer consumer);
        Task<ConsumerChangePasswordResult> ChangePasswordAsync(ConsumerChangePasswordParameter param);
    }
}
