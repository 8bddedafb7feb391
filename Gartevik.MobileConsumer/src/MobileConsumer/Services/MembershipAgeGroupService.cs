/*
 * Returns membership age groups sorted by SortOrder, then by ID. Because GetAllAsync hides the
 * base method with new, a call through a base-class reference skips this sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class MembershipAgeGroupService : BaseDataService_V2<MembershipAgeGroup>, IMembershipAgeGroupService
    {
        public MembershipAgeGroupService(IRequestProvider requestProvider)
          : base(requestProvider, "", false)
        {
        }

        public new async Task<List<MembershipAgeGroup>> GetAllAsync()
        {
            try
            {
                List<MembershipAgeGroup> all = await this.Get(-1);
                if (all != null)
                    all = all.OrderBy(x => x.SortOrder).ThenBy(x => x.ID).ToList();
                return all;
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown to the caller.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
