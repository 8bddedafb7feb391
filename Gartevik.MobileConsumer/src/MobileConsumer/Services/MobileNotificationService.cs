using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models;
using Gartevik.Core.Services;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The signed-in consumer's alerts (api/MobileNotification); a single alert comes from the
    /// base class's GetRecord(Guid).
    /// </summary>
    public class MobileNotificationService : BaseDataService_V2<MobileNotification>, IMobileNotificationService
    {
        public MobileNotificationService(IRequestProvider requestProvider) : base(requestProvider)
        {
        }

        /// <summary>
        /// One page of the consumer's alerts, newest first; page is 1-based.
        /// </summary>
        public async Task<List<MobileNotification>> GetInboxLiveAsync(int perPage, int page)
        {
            try
            {
                return await Get(perPage, page, "", "NotificationDateTime", ApiSortOrder.DESC, $"consumerID={App.SettingsService.ConsumerID}");
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Marks every alert of the consumer as read on the server; the caller reloads the list.
        /// </summary>
        public async Task MarkAllAsRead()
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "MarkAllAsRead");
                uri += $"?consumerID={App.SettingsService.ConsumerID}";
                await _requestProvider.PostAsync(uri, null, "", DefaultRequireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
