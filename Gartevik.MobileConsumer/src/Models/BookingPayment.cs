/*
 * Read-only record of one payment made against a booking, with its amount, currency symbol and
 * payment mode and method descriptions.
 */
using Gartevik.Core.Models.Base;
using Gartevik.Shared.Enumerations;

namespace Gartevik.Models
{
    public class BookingPayment : BaseModelTable
    {
        public int BookingID { get; set; }
        public string Reference { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Amount is not nullable, so a missing value reads as 0.
        /// </summary>
        public decimal Amount { get; set; }
        public string Currency_Symbol { get; set; }
        public string PaymentMode_Description { get; set; }
        public string PaymentMethod_Description { get; set; }

    }
}
