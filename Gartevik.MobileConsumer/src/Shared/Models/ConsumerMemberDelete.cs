using System;

namespace Gartevik.Shared.Models
{
    /// <summary>
    /// A consumer's request to delete their account, with the reason they give.
    /// </summary>
    public class ConsumerMemberDelete
    {
        public Guid ConsumerGUID { get; set; }
        public string Comments { get; set; }
    }
}
