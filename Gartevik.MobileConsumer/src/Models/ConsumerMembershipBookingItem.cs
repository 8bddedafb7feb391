/*
 * Extends the base booking item with the IDs of a consumer and a consumer member.
 */
using Gartevik.Core.Models.Base;
using Gartevik.Shared.Enumerations;

namespace Gartevik.Models
{
    public class ConsumerMembershipBookingItem : BookingItem
    {
        public int ConsumerID { get; set; }
        public int ConsumerMemberID { get; set; }
    }
}
