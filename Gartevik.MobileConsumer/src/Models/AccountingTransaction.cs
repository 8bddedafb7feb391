/*
 * Plain data for one statement line: the consumer it belongs to, its number and dates, a
 * description, the payment method's description, and the amount together with the currency symbol
 * shown beside it.
 */
using System;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// A line of a consumer's account statement.
    /// </summary>
    public class AccountingTransaction : BaseModel
    {
        public int ConsumerID { get; set; }
        public string Consumer_Name { get; set; }
        public int? BillingProfileID { get; set; }
        public string TransactionNo { get; set; }
        /// <summary>
        /// Both dates are nullable, so display code must handle a missing value.
        /// </summary>
        public DateTimeOffset? TransactionDate { get; set; }
        public DateTimeOffset? CreatedDate { get; set; }
        public string Description { get; set; }
        public string PaymentMethod_Description { get; set; }
        public string Currency_Symbol { get; set; }
        public decimal Amount { get; set; }
    }
}
