/*
 * Sends community invitations, lists a community's members page by page, and fetches the
 * communities tied to the current consumer. Invitations post a CommunityMember and read back a
 * CommunityMemberApiResult, both types different from the Community entity this service is built
 * on. Member lists go through the generic search service; the consumer's communities come from a
 * "GetByConsumer" sub-route. Failures are rethrown after ExceptionHandler handles them.
 */
using System;
using System.Collections.Generic;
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
    public class CommunityService : BaseDataService_V2<Community>, ICommunityService
    {
        public CommunityService(IRequestProvider requestProvider) : base(requestProvider)
        {
        }

        public async Task<CommunityMemberApiResult> InsertInvitation(CommunityMember item)
        {
            try
            {
                // The two type arguments mean the request body and the result differ from
                // Community: the body is a CommunityMember and the result is a
                // CommunityMemberApiResult.
                return await Insert<CommunityMemberApiResult, CommunityMember>(item);
            }
            catch (Exception ex)
            {
                // Unlike the other methods, which call LogException, this one passes the exception
                // to HandleException before rethrowing it.
                Gartevik.Core.Exceptions.ExceptionHandler.HandleException(ex);
                throw ex;
            }
        }

        public async Task<List<CommunityMember>> GetMembers(int communityID,
            int? per_page = default(int?),
            int? page = default(int?))
        {
            try
            {
                // For example, communityID 5 gives "communityID=5". Members are sorted by
                // CreatedDate, and the sort order is left null so the service default applies.
                string customFilter = $"communityID={communityID}";

                string sort_by = nameof(CommunityMember.CreatedDate);

                return await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<CommunityMember>(customFilter, per_page, page, "", sort_by, default(ApiSortOrder?),"", false);
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<List<Community>> GetByConsumer()
        {
            try
            {
                // The URL names no consumer. It is the service's base path with "GetByConsumer"
                // appended, falling back to the API root when the base is null.
                var apiURL = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "","GetByConsumer");
                
                var data = await _requestProvider.GetAsync<List<Community>>(apiURL);

                return data;
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
