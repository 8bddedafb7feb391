/*
 * Describes a payment request tied to a consumer, tenant and outlet. It carries the linked
 * transaction's number, date and amounts, a QR code with its identifiers, currency details and the
 * chosen payment mode, method and mobile number. Paired flag and timestamp properties track
 * interface sync, sync failure, sync back, payment and cancellation.
 */
using System;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    public class PaymentRequest : BaseModel
    {
        public int? SystemAccountingTransactionTypeID { get; set; }
        public int? SystemTransactionTypeID { get; set; }
        public int? TransactionID { get; set; }
        public Guid? TransactionGUID { get; set; }
        public string Transaction_TransactionNo { get; set; }
        public DateTimeOffset? Transaction_TransactionDate { get; set; }
        /// <summary>
        /// These amounts are non-nullable, so they read as 0 rather than null when no value has
        /// been set.
        /// </summary>
        public decimal Transaction_VatAmount { get; set; }
        public decimal Transaction_SubAmount { get; set; }
        public decimal Transaction_NetAmount { get; set; }
        public string Reference { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public int ConsumerID { get; set; }
        public int TenantID { get; set; }
        public int TenantOutletID { get; set; }
        public Guid? Interface_PaymentRequestGUID { get; set; }
        public string Interface_PaymentRequestUrl { get; set; }
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Each flag from here on is paired with a nullable timestamp. They are plain, unlinked
        /// properties, so setting one never updates the other.
        /// </summary>
        public bool IsInterfaceSynced { get; set; }
        public DateTimeOffset? InterfaceSyncedAt { get; set; }

        public bool IsInterfaceSyncFailed { get; set; }
        public DateTimeOffset? InterfaceSyncFailedAt { get; set; }

        public bool IsInterfaceSyncedBack { get; set; }
        public DateTimeOffset? InterfaceSyncedBackAt { get; set; }

        public bool IsPaid { get; set; }
        public DateTimeOffset? PaymentDate { get; set; }

        public bool IsCancelled { get; set; }
        public DateTimeOffset? CancelledDate { get; set; }

        public string QrCode { get; set; }
        public string QrCode_RequestIdentityID { get; set; }
        public string QrCode_RequestUUID { get; set; }

        public int CurrencyID { get; set; }
        public string Currency { get; set; }
        public string Currency_Symbol { get; set; }

        public int? PaymentModeID { get; set; }
        public int? PaymentMethodID { get; set; }
        public string PaymentMobileNumber { get; set; }
    }
}
