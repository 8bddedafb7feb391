using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// A way to pay a booking, with its payment mode (see Shared.Enumerations.PaymentMode).
    /// </summary>
    public class PaymentMethod : BaseModel
    {
        public string Description { get; set; }
        public string IconUrl { get; set; }
        public int? PaymentModeID { get; set; }
    }
}
