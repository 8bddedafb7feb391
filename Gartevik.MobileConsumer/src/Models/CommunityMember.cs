/*
 * A row in a community's member list, which may be an active mapping or a pending invitation. It
 * carries both IDs, role and state flags, and audit fields.
 */
using System;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    public class CommunityMember : BaseModel
    {
        /// <summary>
        /// Mapping and invitation IDs are both present; IsMember and IsInvitation tell which one
        /// applies.
        /// </summary>
        public int CommunityConsumerMappingID { get; set; }
        public int CommunityConsumerInvitationID { get; set; }
        public int CommunityID { get; set; }
        public int ConsumerID { get; set; }
        public string Consumer_Name { get; set; }
        public string Consumer_Email { get; set; }
        public string Consumer_Mobile { get; set; }
        public bool IsAdministrator { get; set; }
        public bool IsInvitation { get; set; }
        public bool IsMember { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset? CreatedDate { get; set; }
        /// <summary>
        /// The audit user IDs are plain ints, so a missing user reads as 0, while the dates are
        /// nullable.
        /// </summary>
        public int CreatedBy { get; set; }
        public int ModifiedBy { get; set; }
        public DateTimeOffset? ModifiedDate { get; set; }
        public int DeletedBy { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }

        /// <summary>
        /// Plain flag with no logic in this class.
        /// </summary>
        public bool ConfirmDuplicateInvitation { get; set; }

    }
}
