using System.Threading.Tasks;
using Gartevik.Core.Models;

namespace Gartevik.Core.Services
{
    /// <summary>
    /// Sign-in tokens: a password grant, a refresh, and the logout address.
    /// </summary>
    public interface IIdentityService
    {
        string CreateLogoutRequest(string token);

        /// <summary>
        /// The token for the identifier and password, or null when the sign-in is refused.
        /// </summary>
        Task<UserToken> GetTokenAsync(string identifier, string password);

        Task<UserToken> RefreshTokenAsync();
    }
}
