/*
 * Declares the outlet member calls: sending an invitation, which returns an API result rather than
 * the member, listing an outlet's members, and deleting a member by GUID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Members and invitations of the pro user's outlet.
    /// </summary>
    public interface ITenantOutletMemberService
    {
        Task<TenantOutletMemberApiResult> InsertInvitation(TenantOutletMember item);
        /// <summary>
        /// Both paging arguments are optional and default to null.
        /// </summary>
        Task<List<TenantOutletMember>> GetByTenantOutlet(int tenantOutletID, int? per_page = null, int? page = null);
        Task<TenantOutletMember> Delete(Guid guid);
    }
}
