/*
 * Holds price data for booking items: the price record linked to a membership, age group or
 * consumer, and a result that pairs a default price with the resolved price and their currencies.
 */
using System;
using Gartevik.Core.Extensions;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// BookingParticipant.SetBookingItemPrice stores one of these; its ID becomes the participant's
    /// BookingItemPriceID, and ApplyPrice scales its Price.
    /// </summary>
    public class BookingItemConsumerMemberPrice:BaseModelTable
    {
        public int BookingItemID { get; set; }
        public decimal? Price { get; set; }
        public int? CurrencyID { get; set; }
        public string Currency_Symbol { get; set; }
        /// <summary>
        /// Both ends of the validity window are nullable; no check on them happens here.
        /// </summary>
        public DateTimeOffset? EffectiveFrom { get; set; }
        public DateTimeOffset? EffectiveTo { get; set; }
        public int? MembershipID { get; set; }
        public int? MembershipAgeGroupID { get; set; }
        public int? ConsumerID { get; set; }
        public int? OccurrencePriceTypeID { get; set; }
    }

    /// <summary>
    /// Carries the default price and currency next to the resolved Price and CurrencyID, each with
    /// its own currency symbol.
    /// </summary>
    public class BookingItemConsumerPriceResult
    {
        public int? BookingItemPriceID { get; set; }
        public decimal? DefaultPrice { get; set; }
        public int? DefaultCurrencyID { get; set; }

        public decimal? Price { get; set; }
        public int? CurrencyID { get; set; }
        public string DefaultCurrency_Symbol { get; set; }
        public string Currency_Symbol { get; set; }
    }
}
