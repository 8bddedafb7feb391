/*
 * Obtains and renews access tokens by posting OAuth 2.0 form data to the API's /token endpoint,
 * and builds a logout URL. GetTokenAsync uses the password grant with a prefixed username and the
 * app licence key. RefreshTokenAsync uses the refresh token held in App.SettingsService, so it
 * depends on an earlier successful token call having stored one. On success, both methods save the
 * access token, the refresh token and the computed expiry to settings. Failed requests return
 * null, and exceptions are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models;
using Gartevik.Core.Services;

namespace Gartevik.MobileConsumer.Services
{
    public class IdentityService : IIdentityService
    {
        private string _codeVerifier;

        /// <summary>
        /// A null or empty token yields an empty string instead of a URL; otherwise the token
        /// becomes id_token_hint and post_logout_redirect_uri is sent empty.
        /// </summary>
        public string CreateLogoutRequest(string token)
        {
            if (string.IsNullOrEmpty(token))
                return string.Empty;
            return string.Format("{0}?id_token_hint={1}&post_logout_redirect_uri={2}", (object)App.SettingsService.ApiConnectionString, (object)token, (object)"");
        }

        public async Task<UserToken> GetTokenAsync(string identifier, string password)
        {
            try
            {
                // The username prefix depends on the app flavour: "user1" is sent as
                // "consumer/user1" when IsGartevikApp is true and as "member/user1" otherwise.
                if (App.IsGartevikApp)
                    identifier = "consumer" + "/" + identifier;
                else
                    identifier = "member" + "/" + identifier;
                HttpResponseMessage response = await new HttpClient((HttpMessageHandler)new HttpClientHandler()).PostAsync(App.SettingsService.ApiConnectionString + "/token", (HttpContent)
                  new FormUrlEncodedContent((IEnumerable<KeyValuePair<string, string>>)
                  new Dictionary<string, string>()
                  {
                 { "grant_type", "password" },
                 { "username", identifier},
                 { "password", password },
                 { "licence_key", App.LicenceKey }
                  }));
                if (response.IsSuccessStatusCode)
                {
                    string serialized = await response.Content.ReadAsStringAsync();
                    UserToken t = await Task.Run(() => JsonConvert.DeserializeObject<UserToken>(serialized));
                    // A response that parses but has no access token counts as a failure, and the
                    // stored settings are left unchanged.
                    if (t != null && t.AccessToken != null && t.AccessToken.Length > 0)
                    {
                        App.SettingsService.AccessToken = t.AccessToken;
                        App.SettingsService.RefreshToken = t.RefreshToken;
                        // The expiry comes from the local clock when the response arrives: an
                        // ExpiresIn of 3600 received at 10:00 stores 11:00.
                        App.SettingsService.TokenExpiryDateTime = new DateTime?(DateTime.Now.AddSeconds((double)t.ExpiresIn));
                        return t;
                    }
                }
                else
                {
                    // The error body is read and discarded, and any failure while reading it is
                    // swallowed, so the method still returns null.
                    try
                    {
                        await response.Content.ReadAsStringAsync();
                    }
                    catch
                    {
                    }
                }
                // Reached on a non-success status or when the token is empty.
                return (UserToken)null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Only the grant type and the stored refresh token are sent; unlike GetTokenAsync, no
        /// username or licence key is included.
        /// </summary>
        public async Task<UserToken> RefreshTokenAsync()
        {
            try
            {
                HttpResponseMessage response = await new HttpClient(
                    (HttpMessageHandler)new HttpClientHandler())
                    .PostAsync(
                        App.SettingsService.ApiConnectionString + "/token",
                        (HttpContent)
                        new FormUrlEncodedContent(
                            (IEnumerable<KeyValuePair<string, string>>) new Dictionary<string, string>()
                            {
                                  { "grant_type", "refresh_token" },
                                  { "refresh_token", App.SettingsService.RefreshToken }
                            }));
                if (response.IsSuccessStatusCode)
                {
                    string serialized = await response.Content.ReadAsStringAsync();
                    UserToken t = await Task.Run(() => JsonConvert.DeserializeObject<UserToken>(serialized));
                    if (t != null && t.AccessToken != null && t.AccessToken.Length > 0)
                    {
                        // The stored refresh token is replaced with the one from this response, so
                        // the next refresh sends the newer value.
                        App.SettingsService.AccessToken = t.AccessToken;
                        App.SettingsService.RefreshToken = t.RefreshToken;
                        App.SettingsService.TokenExpiryDateTime = new DateTime?(DateTime.Now.AddSeconds((double)t.ExpiresIn));
                        return t;
                    }
                }
                return (UserToken)null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
