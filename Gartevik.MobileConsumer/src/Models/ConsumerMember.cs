using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// A consumer as a member of the licence: contact details, membership, status and billing
    /// profile. ID is the consumer's ID.
    /// </summary>
    public class ConsumerMember : BaseModel
    {
        public int ConsumerMemberID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public int SystemConsumerMemberStatusID { get; set; }
        public int? MembershipID { get; set; }
        public string Membership_Names { get; set; }
        public int? MembershipAgeGroupID { get; set; }
        public string MembershipAgeGroup_Name { get; set; }
        public int? MembershipPriceID { get; set; }
        public int? BillingProfileID { get; set; }
        public decimal? BillingProfile_Balance { get; set; }
    }
}
