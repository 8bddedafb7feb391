/*
 * Typed data service for TenantOutletMember records, built on BaseDataService_V2: one call inserts
 * an invitation and returns the API result object, the other lists a tenant outlet's members
 * through the base paged Get.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.Services
{
   public class TenantOutletMemberService : BaseDataService_V2<TenantOutletMember>, ITenantOutletMemberService
    {
        public TenantOutletMemberService(IRequestProvider requestProvider) : base(requestProvider)
        {

        }

        public async Task<TenantOutletMemberApiResult> InsertInvitation(TenantOutletMember item)
        {
            try
            {
                // Failures go to HandleException rather than LogException, then are rethrown.
                return await base.Insert<TenantOutletMemberApiResult>(item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                throw ex;
            }
        }
        public async Task<List<TenantOutletMember>> GetByTenantOutlet(int tenantOutletID, int? per_page = null, int? page = null)
        {
            try
            {
                var sort_by = "CreatedDate";
                // For tenantOutletID 7 the filter is "tenantOutletID=7"; results are ordered by
                // CreatedDate descending, and null paging values are passed through unchanged.
                var search = $"tenantOutletID={tenantOutletID}";
                return await base.Get(per_page, page, "", sort_by, ApiSortOrder.DESC, search);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

    }
}
