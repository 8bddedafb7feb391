using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// Links a consumer who works at a tenant outlet ("pro" user) to that outlet.
    /// </summary>
    public class ConsumerPro : BaseModel
    {
        public int ConsumerID { get; set; }
        public int TenantOutletID { get; set; }
    }
}
