/*
 * Outcome of a community member request, given as separate flags plus the consumer and mapping
 * IDs, which are null when not returned.
 */
namespace Gartevik.Models
{
    public class CommunityMemberApiResult
    {
        public bool IsSuccessful { get; set; }
        public bool InvalidLicence { get; set; }
        public bool InvalidCommunity { get; set; }
        public bool AlreadyInvited { get; set; }
        public bool AlreadyAssigned { get; set; }
        public bool IsExistingConsumer { get; set; }
        public int? ConsumerID { get; set; }
        public string Consumer_Name { get; set; }
        public int? CommunityConsumerMappingID { get; set; }
    }
}
