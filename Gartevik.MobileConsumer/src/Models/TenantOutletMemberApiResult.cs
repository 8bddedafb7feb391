namespace Gartevik.Models
{
    /// <summary>
    /// Outcome of an outlet member invitation; the flags give the reason when IsSuccessful is
    /// false.
    /// </summary>
    public class TenantOutletMemberApiResult
    {
        public bool IsSuccessful { get; set; }
        public bool InvalidLicence { get; set; }
        public bool InvalidTenant { get; set; }
        public bool AlreadyInvited { get; set; }
        public bool AlreadyAssigned { get; set; }
        public int? ConsumerID { get; set; }
        public string Consumer_Name { get; set; }
    }
}
