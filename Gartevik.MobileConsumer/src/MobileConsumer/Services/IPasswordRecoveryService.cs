using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Password recovery of a member.
    /// </summary>
    public interface IPasswordRecoveryService
    {
        Task<PasswordRecoveryResult> RecoverPassword(PasswordRecovery passwordRecovery);
    }
}
