/*
 * Runs the consumer's login, logout and signup calls against the api/ConsumerSession endpoint,
 * which is built from the API connection string in App.SettingsService. LoginAsync posts the
 * stored credentials. On success it requests an identity token and looks up ConsumerPro records,
 * and only then writes the session, pro flag and current tenant outlet into settings. LogoutAsync
 * puts the stored session back with a completed status, then clears local settings whether or not
 * the server returns a session. Each method logs any exception and rethrows it, and records
 * analytics events for the request, completion and failure steps.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.Services
{
    public class ConsumerSessionService : IConsumerSessionService
    {
        /// <summary>
        /// Injected request provider that performs every HTTP call in this class.
        /// </summary>
        readonly IRequestProvider _requestProvider;
        /// <summary>
        /// Relative path appended to ApiConnectionString. SignUpAsync adds a further "SignUp"
        /// segment.
        /// </summary>
        private const string ApiUrlBase = "api/ConsumerSession";
        /*********************************************************************
        * Constructor
        * *******************************************************************/
        public ConsumerSessionService(IRequestProvider requestProvider)
        {
            try
            {
                _requestProvider = requestProvider;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        public async Task<ConsumerSession> LoginAsync(SystemLoginType type)
        {
            try
            {
                Functions.Analytics_TrackEvent(key: "Login_1_Request");
                var uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase);
                Guid guid;
                Guid.TryParse(App.SettingsService.ConsumerGUID, out guid);
                String client = "";
                // The client string depends on App.IsGartevikApp and is passed to the
                // ConsumerSession constructor together with 5. The same choice is repeated in
                // LogoutAsync.
                if (App.IsGartevikApp)
                {
                    client = "consumer";
                }
                else
                {
                    client = "member";
                }
                // Every login attempt gets a fresh client-generated session GUID and is posted as
                // Active. Identifier and password come from settings, not from parameters, so they
                // must be stored before this call.
                ConsumerSession postConsumerSession = new ConsumerSession(client, 5)
                {
                    ConsumerSessionGUID = Guid.NewGuid(),
                    Identifier = App.SettingsService.Identifier,
                    Password = App.SettingsService.Password,
                    StatusID = (int)Shared.Enumerations.Status.Active,
                    SystemLoginTypeID = (int)type
                };
                ConsumerSession returnConsumerSession = null;
                CoreMessageDialog.ShowLoading(Translator.Translate("LOADING_SigningIn"));
                // A null response skips all status handling and shows the generic login-failed
                // dialog in the else branch.
                var Response = await _requestProvider.PostAsync(uri, postConsumerSession, "");
                if (Response != null)
                {
                    var serialized = await Response.Content.ReadAsStringAsync();
                    if (Response.IsSuccessStatusCode)
                    {
                        // Deserialization runs on a worker thread with the shared serializer
                        // settings. A body that deserializes to null leaves the method returning
                        // null without touching settings.
                        returnConsumerSession = await Task.Run(() => JsonConvert.DeserializeObject<ConsumerSession>(serialized, RequestProvider.SerializerSettings));
                        if (returnConsumerSession != null && returnConsumerSession.ConsumerSessionGUID != null)
                        {
                            //Request Authorization Token
                            var identityService = ViewModelLocator.Resolve<IIdentityService>();
                            // The token is requested with the same stored credentials. A session
                            // alone is not enough: if no token comes back, the session is
                            // discarded and settings are left unchanged.
                            var userToken = await identityService.GetTokenAsync(App.SettingsService.Identifier, App.SettingsService.Password);

                            if (userToken != null)
                            {
                                //**********************************************
                                //Check if PRO
                                bool isPro = false;
                                Int32 currentTenantOutletID = 0;
                                // Builds a search such as "(ConsumerID:equals:42)" for consumer
                                // 42. A missing Consumer searches with ID 0.
                                String searchExpression = String.Format("({0}{1}{2})", "ConsumerID", ":equals:", returnConsumerSession.Consumer?.ID ?? 0);
                                var ConsumerProList = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<ConsumerPro>(searchExpression);
                                if (ConsumerProList != null)
                                {
                                    if (ConsumerProList.Count > 0)
                                    {
                                        isPro = true;
                                        // A previously saved outlet is kept only if it is still in
                                        // the pro list; otherwise the first entry's outlet is
                                        // used. Example: saved 7 with outlets [3, 7] gives 7, and
                                        // saved 9 gives 3. A saved value of 0 leaves the outlet at
                                        // 0 even though isPro becomes true.
                                        if(App.SettingsService.Pro_CurrentTenantOutletID > 0)
                                        {
                                            var cp = ConsumerProList.Where(x => x.TenantOutletID == App.SettingsService.Pro_CurrentTenantOutletID).FirstOrDefault();
                                            if (cp == null)
                                            {
                                                currentTenantOutletID = ConsumerProList[0].TenantOutletID;
                                            }
                                            else
                                            {
                                                currentTenantOutletID = cp.TenantOutletID;
                                            }

                                        }
                                    }
                                }
                                
                                // Login stores the session first, then the pro flag and outlet
                                // overwrite any values kept from an earlier login. A null or empty
                                // pro list yields IsPro false and outlet 0.
                                App.SettingsService.Login(returnConsumerSession);
                                App.SettingsService.IsPro = isPro;
                                App.SettingsService.Pro_CurrentTenantOutletID = currentTenantOutletID;
                                Functions.Analytics_TrackEvent(key: "Login_2_Completed");
                            }
                            else
                            {
                                // Returning null here tells the caller the login failed even
                                // though the server accepted the credentials.
                                returnConsumerSession = null;
                            }

                        }

                    }
                    else
                    {
                        // Any non-success status clears local login state. Only 403, 401, 404, 426
                        // and 408 get a dialog; other statuses fail silently with a null result.
                        Functions.Analytics_TrackEvent(key: "Login_3_Failed");
                        App.SettingsService.Logout();
                        if (Response.StatusCode == HttpStatusCode.Forbidden)
                        {
                            await CoreMessageDialog.ShowAsync(
                                            Translator.Translate("MSG_AccountDeactivated"),
                                            Translator.Translate("MSG_AccountDeactivated_Title"),
                                            "OK");
                        }
                        else if (Response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            await CoreMessageDialog.ShowAsync(
                                            Translator.Translate("MSG_WrongPassword"),
                                            Translator.Translate("MSG_WrongPassword_Title"),
                                            "OK");
                        }
                        else if (Response.StatusCode == HttpStatusCode.NotFound)
                        {
                            await CoreMessageDialog.ShowAsync(
                                            Translator.Translate("MSG_AccountNotFound"),
                                            Translator.Translate("MSG_AccountNotFound_Title"),
                                            "OK");
                        }
                        else if (Response.StatusCode == HttpStatusCode.UpgradeRequired)
                        {
                            // The server uses status 426 to signal a registration still in review.
                            // The next branch uses 408 for an expired one-time password.
                            await CoreMessageDialog.ShowAsync(
                                            Translator.Translate("MSG_RegistrationInReview"),
                                            Translator.Translate("MSG_RegistrationInReview_Title"),
                                            "OK");
                        }
                        else if (Response.StatusCode == HttpStatusCode.RequestTimeout)
                        {
                            await CoreMessageDialog.ShowAsync(
                                            Translator.Translate("MSG_OTPExpired"),
                                            Translator.Translate("MSG_OTPExpired_Title"),
                                            "OK");
                        }

                    }
                }
                else
                {
                    await CoreMessageDialog.ShowAsync(
                                      CoreConstants.Message_LoginFailed,
                                      CoreConstants.Message_LoginFailed_Title,
                                      "OK");
                }
                // A non-null result means the server session, token and settings update all
                // succeeded.
                return returnConsumerSession;
            }
            catch (Exception ex)
            {
                // Callers receive the exception after it is logged, so they must handle it
                // themselves.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
         public async Task<ConsumerSession> LogoutAsync()
        {
            try
            {
                Functions.Analytics_TrackEvent(key: "Logout_1_Request");
                var uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase);
                string client = "";
                if (App.IsGartevikApp)
                {
                    client = "consumer";
                }
                else
                {
                    client = "member";
                }
                // The stored session GUID is upper-cased and parsed. A missing or malformed value
                // throws before any request is made, which also skips the local logout below.
                var returnConsumerSession = await _requestProvider.PutAsync<ConsumerSession>(uri, new ConsumerSession(client, 5)
                {
                    ConsumerSessionGUID = Guid.Parse(App.SettingsService.ConsumerSessionGUID.ToUpper()),
                    StatusID = (int)Status.Completed
                }, "");
                // A null server result is only recorded as a failure. The local logout still runs,
                // so the device is signed out even if the server session stays active.
                if(returnConsumerSession == null)
                {
                    Functions.Analytics_TrackEvent(key: "Logout_3_Failed ");
                }
                App.SettingsService.Logout();
                Functions.Analytics_TrackEvent(key: "Logout_2_Completed ");
                return returnConsumerSession;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        public async Task<ConsumerSignupResult> SignUpAsync(ConsumerSignup signUp)
        {
            try
            {
                Functions.Analytics_TrackEvent(key: "SignUp_1_Request");
                var uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "SignUp");
                // The generic PostAsync returns the deserialized result. Null is treated as a
                // failed signup, and the caller receives null rather than an exception.
                var returnSignUpResult = await _requestProvider.PostAsync<ConsumerSignupResult, ConsumerSignup>(uri, signUp, "");
                if (returnSignUpResult == null)
                {
                    Functions.Analytics_TrackEvent(key: "SignUp_3_Failed");
                }
                else
                {
                    Functions.Analytics_TrackEvent(key: "SignUp_2_Completed");
                }
                return returnSignUpResult;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
