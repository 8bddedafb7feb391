/*
 * Reads and updates the signed-in consumer's profile and changes the password through the API. The
 * profile is loaded by the GUID held in settings. A password change posts to a "ChangePassword"
 * sub-route and asks for authentication unless the request is in recovery mode. Each method logs
 * and rethrows failures.
 */
using System;
using System.Threading.Tasks;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models;
using Gartevik.Core.Services;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Shared.Enumerations;
using System.Web;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class ConsumerService : BaseDataService_V2<Consumer>, IConsumerService
    {
        public ConsumerService(IRequestProvider requestProvider) : base(requestProvider)
        {
        }

        public async Task<Consumer> GetProfileAsync()
        {
            try
            {
                // Guid.Parse throws if the stored ConsumerGUID is null or not a valid GUID. That
                // exception is logged and rethrown like any other.
                return await GetRecord(Guid.Parse(App.SettingsService.ConsumerGUID));
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<ConsumerUpdateProfileResult> UpdateProfileAsync(Consumer consumer)
        {
            try
            {
                // The profile is sent through the base Update and the server's result is returned
                // as a ConsumerUpdateProfileResult.
                return await Update<ConsumerUpdateProfileResult>(consumer);
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<ConsumerChangePasswordResult> ChangePasswordAsync(ConsumerChangePasswordParameter param)
        {
            try
            {
                string apiURL = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "ChangePassword");

                // When IsRecoveryMode is true, the password change is posted without
                // authentication; otherwise authentication is required.
                bool isAuthenticationRequired = (!param.IsRecoveryMode);

                return await _requestProvider.PostAsync<ConsumerChangePasswordResult, ConsumerChangePasswordParameter>(apiURL, param, "", isAuthenticationRequired);
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
