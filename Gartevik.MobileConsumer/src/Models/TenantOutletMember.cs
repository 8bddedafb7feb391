using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// A consumer linked to a tenant outlet: a member (IsMember, with a mapping ID) or an invited
    /// email address (with an invitation ID). An invitation is posted with the inviting consumer
    /// in ActionConsumerID; ConfirmDuplicateInvitation sends it again to an already invited
    /// address.
    /// </summary>
    public class TenantOutletMember : BaseModel
    {
        public int TenantOutletID { get; set; }
        public int ActionConsumerID { get; set; }
        public string Consumer_Name { get; set; }
        public string Consumer_Email { get; set; }
        public bool IsMember { get; set; }
        public bool IsInvitation { get; set; }
        public int TenantOutletConsumerInvitationID { get; set; }
        public int TenantOutletConsumerMappingID { get; set; }
        public bool ConfirmDuplicateInvitation { get; set; }
        public bool IsDeleted { get; set; }
    }
}
