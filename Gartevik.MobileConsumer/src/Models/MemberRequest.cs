namespace Gartevik.Models
{
    /// <summary>
    /// A request to become a member, posted to api/MemberRequest with the chosen membership, age
    /// group and price.
    /// </summary>
    public class MemberRequest
    {
        public int AccountTypeID { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int? MembershipID { get; set; }
        public int? MembershipAgeGroupID { get; set; }
        public int? MembershipPriceID { get; set; }

        public MemberRequest()
        {
        }

        public MemberRequest(int accountTypeID)
        {
            AccountTypeID = accountTypeID;
        }
    }
}
