/*
 * Supplies the full membership price list by asking the shared data base class for every row with
 * Get(-1), and logs and rethrows any failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class MembershipPriceService : BaseDataService_V2<MembershipPrice>, IMembershipPriceService
    {
        /// <summary>
        /// Passes false to the base class, as the age group and member request services do.
        /// </summary>
        public MembershipPriceService(IRequestProvider requestProvider)
          : base(requestProvider, "", false)
        {
        }

        /// <summary>
        /// Hides the base GetAllAsync with a Get(-1) call and returns the server order unchanged.
        /// </summary>
        public new async Task<List<MembershipPrice>> GetAllAsync()
        {
            try
            {
                return await this.Get(-1);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
