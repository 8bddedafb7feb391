/*
 * Models one product line added to a booking. A screen binds to the decimal QuantityBinding, which
 * is rounded into the integer Quantity. RefreshTotal then computes NetAmount from UnitPrice and
 * Quantity, and Validate checks Quantity against the per-booking and per-participant limits before
 * showing a message. The constructor copies product data from a BookingItemProduct and applies a
 * price coefficient to the unit price.
 */
using System;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models.Base;
using Gartevik.Core.Services;

namespace Gartevik.Models
{
    public class BookingProduct : BaseModelTable
    {
        private decimal _netAmount;
        /// <summary>
        /// Decimal mirror of Quantity for input controls that produce non-integer values.
        /// </summary>
        private decimal _quantityBinding;
        private int _quantity;

        public int BookingID { get; set; }
        public int ProductID { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public decimal UnitPrice { get; set; }

        public int Quantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                OnPropertyChanged();
            }
        }

        public decimal QuantityBinding
        {
            get => _quantityBinding;
            set
            {
                _quantityBinding = value;
                OnPropertyChanged();
                try {
                    // Math.Round uses banker's rounding by default, so 2.5 gives 2 and 3.5 gives
                    // 4. A value too large for int throws; that error is handled, Quantity keeps
                    // its old value and QuantityBinding keeps the new one.
                    Quantity = Convert.ToInt32(Math.Round(value, 0));
                } catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }

            }
        }

        public decimal NetAmount
        {
            get => _netAmount;
            set
            {
                _netAmount = value;
                OnPropertyChanged();
            }
        }

        public int? Product_MaxQuantityPerBooking { get; set; }
        public int? Product_MaxQuantityPerParticipant { get; set; }

        #region Methods

        public BookingProduct()
        {
        }

        public BookingProduct(BookingItemProduct bookingItemProduct, decimal priceCoefficient)
        {
            try
            {
                ProductID = bookingItemProduct.ProductID;
                ItemCode = bookingItemProduct.Product_Code;
                ItemName = bookingItemProduct.Product_Name;
                // A product with no price gives a unit price of 0; for example, a product price of
                // 10 with coefficient 1.2 gives 12.
                UnitPrice = bookingItemProduct.Product_Price.GetValueOrDefault() * priceCoefficient;
                Product_MaxQuantityPerParticipant = bookingItemProduct.Product_MaxQuantityPerParticipant;
                Product_MaxQuantityPerBooking = bookingItemProduct.Product_MaxQuantityPerBooking;
                // Also sets Quantity to 0 through the setter.
                QuantityBinding = 0;
                NetAmount = 0;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public void RefreshTotal()
        {
            try
            {
                // Not called by the Quantity setters, so NetAmount stays stale until this runs.
                // Example: 3.333 × 3 = 9.999, which rounds to 10.00.
                NetAmount = Math.Round(UnitPrice * Quantity, 2);
            }
            catch ( Exception ex )
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Validate the input base don the maximum quantity
        /// </summary>
        /// <param name="totalParticipant"></param>
        /// <returns></returns>
        public bool Validate(int totalParticipant)
        {
            try
            {
                // A quantity of zero or below always passes.
                if (Quantity > 0)
                {
                    var needToAlert = false;
                    var productMaximum = 0;

                    if (Product_MaxQuantityPerBooking != null)
                    {
                        if (Quantity > Product_MaxQuantityPerBooking)
                        {
                            needToAlert = true;
                            productMaximum = Product_MaxQuantityPerBooking.Value;
                        }
                    }

                    if (Product_MaxQuantityPerParticipant != null)
                    {
                        // The per-participant cap is multiplied by the participant count. When
                        // both caps are exceeded, this one sets the maximum shown. Example: cap 10
                        // per booking, 3 per participant, 2 participants, quantity 12: both fail
                        // and the message shows 6.
                        if (Quantity > Product_MaxQuantityPerParticipant * totalParticipant)
                        {
                            needToAlert = true;
                            productMaximum = (Product_MaxQuantityPerParticipant * totalParticipant) ?? 0;
                        }
                    }

                    if (needToAlert)
                    {
                        // The {0} and {1} placeholders are filled by string replacement with the
                        // item name and the maximum formatted as N0; the dialog is shown before
                        // false is returned.
                        CoreMessageDialog.Show(String.Format(Translator.Translate("MSG_BookingMaxProductQuantityReached").Replace("{0}", ItemName).Replace("{1}", productMaximum.ToString("N0"))));
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        #endregion
    }
}
