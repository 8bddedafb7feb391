namespace Gartevik.Core.Models
{
    /// <summary>
    /// Marks a notification as read by a consumer.
    /// </summary>
    public class MobileNotificationRead
    {
        public int ConsumerID { get; set; }
        public int MobileNotificationDetailID { get; set; }
    }
}
