/*
 * Submits a consumer-member deletion request by POSTing the item to this service's base URL and
 * returns the server's ConsumerMemberDelete_InsertResult. A failure is logged and rethrown.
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
using Gartevik.Shared.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class ConsumerMemberDeleteService : BaseDataService_V2<ConsumerMemberDelete>, IConsumerMemberDeleteService
    {
        public ConsumerMemberDeleteService(IRequestProvider requestProvider) : base(requestProvider)
        {
        }

        public async Task<ConsumerMemberDelete_InsertResult> Submit(ConsumerMemberDelete item)
        {
            try
            {
                // A null ApiUrlBase sends the POST to the root of the API connection string.
                var apiURL = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "");

                return await _requestProvider.PostAsync<ConsumerMemberDelete_InsertResult,ConsumerMemberDelete>(apiURL, item);
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
