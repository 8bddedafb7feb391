/*
 * Declares the community calls: inviting a member, paging the members of one community, listing
 * the consumer's communities, and creating, reading and deleting a community.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Communities (groups) of the consumer and their members.
    /// </summary>
    public interface ICommunityService
    {
        Task<CommunityMemberApiResult> InsertInvitation(CommunityMember item);
        Task<List<CommunityMember>> GetMembers(int communityID, int? per_page = null, int? page = null);
        Task<List<Community>> GetByConsumer();
        Task<Community> Insert(Community item);
        Task<Community> GetRecord(int id);
        /// <summary>
        /// Delete takes a GUID while GetRecord takes an int ID, and the caller chooses the result
        /// type.
        /// </summary>
        Task<TResult> Delete<TResult>(Guid guid);
    }
}
