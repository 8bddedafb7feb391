using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Sign-in, sign-out and sign-up of the consumer.
    /// </summary>
    public interface IConsumerSessionService
    {
        Task<ConsumerSession> LoginAsync(SystemLoginType type);
        Task<ConsumerSession> LogoutAsync();
        Task<ConsumerSignupResult> SignUpAsync(ConsumerSignup signUp);
    }
}
