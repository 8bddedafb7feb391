/*
 * Sends JSON requests to the back end and turns the replies into typed results. Every public call
 * first asks CreateHttpClient for a new client that carries the common headers and, when a token
 * is required, a bearer token that is refreshed if it is missing or about to expire.
 * HandleResponse then checks the reply, and on success the body is deserialized with
 * SerializerSettings on a worker thread. No connection, a failed token refresh or an error status
 * all give default(TResult) or null rather than an exception. Exceptions that are thrown are
 * logged and rethrown.
 */
using System;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using System.Net;
using Newtonsoft.Json.Serialization;
using Gartevik.MobileConsumer;
using Gartevik.MobileConsumer.Views;

namespace Gartevik.MobileConsumer.Services
{
    public class RequestProvider : IRequestProvider
    {
        #region  Class Variables
        private readonly IIdentityService _identityService;
        #endregion

        #region  Class Properties

        /// <summary>
        /// A new settings object is built on each read. Replies are read with camelCase names,
        /// dates converted to local time, null values skipped and enums as their names. Request
        /// bodies in this class are serialized with JsonConvert defaults, not with these settings.
        /// </summary>
        public static JsonSerializerSettings SerializerSettings
        {
            get
            {
                return new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    DateTimeZoneHandling = DateTimeZoneHandling.Local,
                    NullValueHandling = NullValueHandling.Ignore,
                    Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() }
                };
            }
        }

        #endregion

        #region  Class Constructor

        /// <summary>
        /// Keeps the identity service that CreateHttpClient uses to fetch a new token.
        /// </summary>
        public RequestProvider(IIdentityService identityService)
        {
            try
            {
                _identityService = identityService;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }
        #endregion

        #region  Class Methods

        /// <summary>
        /// Returns a client ready to send, or null when there is no connection or a needed token
        /// could not be obtained. Callers treat null as a silent failure.
        /// </summary>
        private async Task<HttpClient> CreateHttpClient(bool requireToken)
        {
            try
            {
                // When there is no connection, null is returned before any client or header is
                // built.
                if (!Functions.IsInternetAvailable(true)) { return null; }

                var httpClient = new HttpClient(new HttpClientHandler());
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // Calls that need no token identify themselves with the licence key instead.
                if (!requireToken)
                {
                    httpClient.DefaultRequestHeaders.Add("LicenceKey", App.LicenceKey);
                }

                // The version here and the fixed id below are both encrypted with the same key
                // before being sent as headers.
                var versionString = Encryption.Encrypt(Functions.GetApplicationVersion(), "ENCRYPTION_KEY_PLACEHOLDER");
                httpClient.DefaultRequestHeaders.Add("ApplicationVersion", versionString);

                httpClient.DefaultRequestHeaders.Add("SystemApplicationID", Encryption.Encrypt(5.ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));
                // The tenant header is sent only once a tenant GUID is known.
                if (!string.IsNullOrEmpty(App.TenantGUID))
                {
                    httpClient.DefaultRequestHeaders.Add("TenantGUID", App.TenantGUID);
                }
                
                if (requireToken)
                {
                    // A refresh happens when there is no token or the token expires within a
                    // minute. For example, checked at 09:59:45, an expiry of 10:00:30 is earlier
                    // than 10:00:45, so a new token is fetched.
                    if (string.IsNullOrEmpty(App.SettingsService.AccessToken) || App.SettingsService.TokenExpiryDateTime < DateTimeOffset.Now.AddMinutes(1))
                    {
                        //Refresh token
                        var userToken = await _identityService.GetTokenAsync(App.SettingsService.Identifier, App.SettingsService.Password);

                        // If the refresh fails for a logged-in user, the user is logged out, told
                        // that the account status changed, and the whole navigation stack is
                        // replaced with the welcome page. Either way, no client is returned.
                        if ((userToken == null))
                        {
                            if (App.SettingsService.IsLoggedIn)
                            {
                                App.SettingsService.Logout();
                                await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_UserAccountStatusChanged"));
                                Application.Current.MainPage = new NavigationPage(new WelcomeView());
                            }

                            return null;
                        }
                    }

                    // The header uses the token held in settings after any refresh, not the value
                    // returned above. If settings still hold no token, the request goes out
                    // without authorization.
                    if (!string.IsNullOrEmpty(App.SettingsService.AccessToken))
                    {
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.SettingsService.AccessToken);
                    }

                }

                return httpClient;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns true for any 2xx status. For other statuses the body is read and discarded, and
        /// the status name is toasted unless it is 401 or 403; for example, a 404 shows "NotFound".
        /// </summary>
        private async Task<bool> HandleResponse(HttpResponseMessage response)
        {
            try
            {
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                await response.Content.ReadAsStringAsync();

                if (response.StatusCode != System.Net.HttpStatusCode.Forbidden && response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    MessageDialog.Toast(response.StatusCode.ToString());
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Adds a header named by parameter whose value is a new random GUID, so every request gets
        /// a unique value under that name. A null client or an empty name does nothing.
        /// </summary>
        private void AddHeaderParameter(HttpClient httpClient, string parameter)
        {
            try
            {
                if (httpClient == null)
                    return;

                if (string.IsNullOrEmpty(parameter))
                    return;

                httpClient.DefaultRequestHeaders.Add(parameter, Guid.NewGuid().ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }

        #endregion

        #region "Http Requests"

        /// <summary>
        /// GET that returns default(TResult) when no client can be made or the status is not a
        /// success.
        /// </summary>
        public async Task<TResult> GetAsync<TResult>(string uri, bool requireToken = true)
        {
            try
            {
                var httpClient = await CreateHttpClient(requireToken);
                // A null client means offline or a failed token refresh, and the caller sees the
                // same default as for a failed status.
                if (httpClient == null) { return default(TResult); }

                var response = await httpClient.GetAsync(uri);

                if (!await HandleResponse(response)) { return default(TResult); }

                var serialized = await response.Content.ReadAsStringAsync();
                // Deserialization runs on the thread pool rather than on the calling thread.
                return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, SerializerSettings));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// POST of data serialized with default JsonConvert settings. The optional header name gets
        /// a random GUID value through AddHeaderParameter.
        /// </summary>
        public async Task<TResult> PostAsync<TResult>(string uri, object data, string header = "", bool requireToken = true)
        {
            try
            {
                var httpClient = await CreateHttpClient(requireToken);
                if (httpClient == null) { return default(TResult); }

                if (!string.IsNullOrEmpty(header)) { AddHeaderParameter(httpClient, header); }

                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(uri, content);

                if (!await HandleResponse(response)) { return default(TResult); }

                var serialized = await response.Content.ReadAsStringAsync();


                return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, SerializerSettings));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the raw response without passing it through HandleResponse, so no toast is shown
        /// and the caller must check the status itself. Null means no client could be made.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(string uri, object data, string header = "", bool requireToken = true)
        {
            try
            {
                var httpClient = await CreateHttpClient(requireToken);
                if (httpClient == null) { return null; }

                if (!string.IsNullOrEmpty(header)) { AddHeaderParameter(httpClient, header); }

                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(uri, content);

                return response;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Works like the one-type POST, except the payload type is explicit and the body is read
        /// before the status decides whether to deserialize it.
        /// </summary>
        public async Task<TResult> PostAsync<TResult, TParameter>(string uri, TParameter data, string header = "", bool requireToken = true)
        {
            try
            {
                var httpClient = await CreateHttpClient(requireToken);
                if (httpClient == null) { return default(TResult); }

                if (!string.IsNullOrEmpty(header)) { AddHeaderParameter(httpClient, header); }

                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PostAsync(uri, content);

                var success = await HandleResponse(response);
                var serialized = await response.Content.ReadAsStringAsync();

                if (!success) { return default(TResult); }

                return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, SerializerSettings));

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// PUT whose payload and result share one type. On success the server's reply, not data, is
        /// returned.
        /// </summary>
        public async Task<TResult> PutAsync<TResult>(string uri, TResult data, string header = "", bool requireToken = true)
        {
            try
            {
                var httpClient = await CreateHttpClient(requireToken);
                if (httpClient == null) { return default(TResult); }

                if (!string.IsNullOrEmpty(header)) { AddHeaderParameter(httpClient, header); }
                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PutAsync(uri, content);

                if (!await HandleResponse(response)) { return default(TResult); }
                
                 var serialized = await response.Content.ReadAsStringAsync();
                
                return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, SerializerSettings));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// PUT with separate payload and result types, following the same failure rules as the
        /// other calls.
        /// </summary>
        public async Task<TResult> PutAsync<TResult, TParameter>(string uri, TParameter data, string header = "", bool requireToken = true)
        {
            try
            {
                var httpClient = await CreateHttpClient(requireToken);
                if (httpClient == null) { return default(TResult); }

                if (!string.IsNullOrEmpty(header)) { AddHeaderParameter(httpClient, header); }

                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PutAsync(uri, content);

                if (!await HandleResponse(response)) { return default(TResult); }

                var serialized = await response.Content.ReadAsStringAsync();

                return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, SerializerSettings));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sends a DELETE and ignores the response, so an error status neither toasts nor throws.
        /// </summary>
        public async Task DeleteAsync(string uri, bool requireToken = true)
        {
            try
            {
                var httpClient = await CreateHttpClient(requireToken);
                if (httpClient == null) { return; }

                await httpClient.DeleteAsync(uri);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// DELETE that checks the status and deserializes any body.
        /// </summary>
        public async Task<TResult> DeleteAsync<TResult>(string uri, bool requireToken = true)
        {

            try
            {
                var httpClient = await CreateHttpClient(requireToken);
                if (httpClient == null) { return default(TResult); }

                var response = await httpClient.DeleteAsync(uri);
                var success = await HandleResponse(response);
                var serialized = "";

                // A failure while reading the body is swallowed and leaves serialized empty. This
                // matters only when the status was a success.
                try
                {
                    serialized = await response.Content.ReadAsStringAsync();
                }
                catch (Exception) { }

                if (!success) { return default(TResult); }

                return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, SerializerSettings));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// PATCH with the same header and body handling as the POSTs. As in the DELETE above, a
        /// failure reading the body is swallowed and the status alone decides the result.
        /// </summary>
        public async Task<TResult> PatchAsync<TResult, TParameter>(string uri, TParameter data, string header = "", bool requireToken = true)
        {
            try
            {
                var httpClient = await CreateHttpClient(requireToken);
                if (httpClient == null) { return default(TResult); }

                if (!string.IsNullOrEmpty(header)) { AddHeaderParameter(httpClient, header); }

                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await httpClient.PatchAsync(uri, content);

                var success = await HandleResponse(response);

                var serialized = "";

                try
                {
                    serialized = await response.Content.ReadAsStringAsync();
                }
                catch (Exception) { }


                if (!success) { return default(TResult); }


                return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, SerializerSettings));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        #endregion

    }

}
