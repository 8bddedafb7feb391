/*
 * Fetches a tenant outlet's time-off entries that have not yet ended, sorted by StartAt ascending,
 * through the generic search service instead of the base class.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.Services
{
    public class TimeOffService : BaseDataService_V2<TimeOff>, ITimeOffService
    {
        public TimeOffService(IRequestProvider requestProvider) : base(requestProvider)
        {

        }
        public async Task<List<TimeOff>> GetUpcomingAsync(int tenantOutletID)
        {
            try
            {
                // Resolved on every call from the view-model locator.
                var genericService = ViewModelLocator.Resolve<IGenericService>();

                var currentdatetime = DateTimeOffset.Now.ToHttpParameterDateTime();
                // For outlet 12 this builds
                // "(TenantOutletID:equals:12):and:(EndAt:greater_than:<now>)", where now is the
                // current local time formatted by ToHttpParameterDateTime.
                var search = $"({nameof(TimeOff.TenantOutletID)}{":equals:"}{tenantOutletID})" + $":and:(EndAt:greater_than:{currentdatetime})";

                return await genericService.GetItemsLiveAsync_Search<TimeOff>(search, null, null, "", "StartAt", ApiSortOrder.ASC);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
