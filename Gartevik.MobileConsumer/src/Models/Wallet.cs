using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// A consumer's balance of one accounting type (e.g. credit).
    /// </summary>
    public class Wallet : BaseModel
    {
        public int ConsumerID { get; set; }
        public int SystemAccountingTransactionTypeID { get; set; }
        public decimal Balance { get; set; }
    }
}
