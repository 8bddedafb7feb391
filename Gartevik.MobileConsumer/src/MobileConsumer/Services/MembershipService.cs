using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Memberships the licence offers (api/Membership). Read before sign-in, so the requests carry
    /// the licence key instead of a token.
    /// </summary>
    public class MembershipService : BaseDataService_V2<Membership>, IMembershipService
    {
        public MembershipService(IRequestProvider requestProvider)
          : base(requestProvider, "", false)
        {
        }

        /// <summary>
        /// Every membership with its age groups (by SortOrder) and each age group with its prices.
        /// With onlyActive the server is asked for the active memberships only
        /// (api/Membership/?per_page=-1&amp;onlyActive=true). Null when any of the three lists could
        /// not be read.
        /// </summary>
        public async Task<List<Membership>> GetAllAsync_WithAgeGroupsAndPrices(bool onlyActive)
        {
            try
            {
                // Get(-1) asks for all rows, as the age group and price services do.
                List<Membership> memberships = await this.Get(-1, additionalCriteria: onlyActive ? "onlyActive=true" : "");
                List<MembershipAgeGroup> ageGroups = await ViewModelLocator.Resolve<IMembershipAgeGroupService>().GetAllAsync();
                List<MembershipPrice> prices = await ViewModelLocator.Resolve<IMembershipPriceService>().GetAllAsync();
                if (memberships == null || ageGroups == null || prices == null)
                    return null;

                foreach (var ageGroup in ageGroups)
                {
                    ageGroup.Prices = prices.Where(x => x.MembershipAgeGroupID == ageGroup.ID).ToList();
                }
                foreach (var membership in memberships)
                {
                    membership.AgeGroups = ageGroups.Where(x => x.MembershipID == membership.ID).ToList();
                }
                return memberships;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
