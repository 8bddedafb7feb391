using Newtonsoft.Json;

namespace Gartevik.Core.Models
{
    /// <summary>
    /// The token endpoint's answer (OAuth field names).
    /// </summary>
    public class UserToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Lifetime of the access token in seconds.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
