/*
 * Posts a PasswordRecovery request to the API and returns the server's PasswordRecoveryResult. The
 * base data service supplies the request provider and ApiUrlBase.
 */
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using System;
using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.Core.Services;

namespace Gartevik.MobileConsumer.Services
{
    public class PasswordRecoveryService : BaseDataService_V2<PasswordRecovery>, IPasswordRecoveryService
    {
        public PasswordRecoveryService(IRequestProvider requestProvider) : base(requestProvider, "", true)
        {
        }

        public async Task<PasswordRecoveryResult> RecoverPassword(PasswordRecovery passwordRecovery)
        {
            try
            {
                // The URI combines the configured API connection string, ApiUrlBase and "member",
                // in that order.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "member");
                var result = await _requestProvider.PostAsync<PasswordRecoveryResult, PasswordRecovery>(uri, passwordRecovery);
                return result;

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }
    }
}
