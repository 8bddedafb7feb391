/*
 * Models one participant in a booking: contact details, membership links and the price charged for
 * that person. CreateSelf builds a participant from the signed-in consumer's settings, and
 * SetConsumerMember copies a chosen member in after clearing every membership ID. Pricing is
 * two-step: SetBookingItemPrice keeps the price record, and ApplyPrice turns it into Price using a
 * coefficient and, for divided double participation, halves it. Setters that affect validity also
 * notify IsValidInformation.
 */
using Newtonsoft.Json;
using System;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Models.Base;
using Gartevik.MobileConsumer;


namespace Gartevik.Models
{
    public class BookingParticipant : BaseModelTable
    {
        private string _contactName;
        private string _contactPhone;
        private string _contactMobile;
        private string _contactEmail;
        private decimal? _price;
        private string _membership_Name;
        private string _membershipAgeGroup_Name;
        private bool _isMember;

        /// <summary>
        /// Owning booking; nothing in this class sets it.
        /// </summary>
        public int BookingID { get; set; }
        public int? ConsumerID { get; set; }
        public int? ConsumerMemberID { get; set; }
        public int? MembershipID { get; set; }

        public string Membership_Name
        {
            get => _membership_Name;
            set
            {
                _membership_Name = value;
                OnPropertyChanged();
            }
        }

        public int? MembershipAgeGroupID { get; set; }

        public string MembershipAgeGroup_Name
        {
            get => _membershipAgeGroup_Name;
            set
            {
                _membershipAgeGroup_Name = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Cleared by SetConsumerMember and then copied from the member only when the member has a
        /// positive ID.
        /// </summary>
        public int? MembershipPriceID { get; set; }
        /// <summary>
        /// Set from the ID of the price record in SetBookingItemPrice; null when that record is
        /// null.
        /// </summary>
        public int? BookingItemPriceID { get; set; }


        public decimal? Price
        {
            get => _price;
            set
            {
                _price = value;
                OnPropertyChanged();
                // Price changes notify IsValidInformation, even though the check reads only
                // ContactName.
                OnPropertyChanged(nameof(IsValidInformation));
            }
        }

        public string ContactName
        {
            get => _contactName;
            set
            {
                _contactName = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsValidInformation));
            }
        }

        public string ContactMobile
        {
            get => _contactMobile;
            set
            {
                _contactMobile = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsValidInformation));
            }
        }

        public string ContactEmail
        {
            get => _contactEmail;
            set
            {
                _contactEmail = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsValidInformation));
            }
        }

        /// <summary>
        /// Unique in booking only
        /// </summary>
        public int LineNo { get; set; }

        /// <summary>
        /// Not touched by SetConsumerMember or CreateSelf, so callers must set it themselves.
        /// </summary>
        public bool IsMember
        {
            get => _isMember;
            set
            {
                _isMember = value;
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        public bool IsValidInformation => ContactName.EmptyIfNull().Length > 0;

        [JsonIgnore]
        public BookingItemConsumerMemberPrice BookingItemConsumerMemberPrice { get; set; }
        public BookingParticipant() { }
        #region METHODS

        public BookingParticipant Clone()
        {
            try
            {
                // Shallow copy: the clone shares the same BookingItemConsumerMemberPrice record.
                return (BookingParticipant)MemberwiseClone();

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns a new object to set itself as a consumer
        /// </summary>
        /// <returns></returns>
        public static BookingParticipant CreateSelf()
        {
            try
            {
                // Only the consumer ID and contact details are filled in; membership IDs and Price
                // stay null until SetConsumerMember or SetBookingItemPrice is called.
                var self = new BookingParticipant
                {
                    ConsumerID = App.SettingsService.ConsumerID,
                    ContactName = App.SettingsService.Name,
                    ContactMobile = App.SettingsService.Mobile,
                    ContactEmail = App.SettingsService.Email
                };
                return self;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public void SetConsumerMember(ConsumerMember consumerMember)
        {
            try
            {
                // Every link is cleared first, so a member without a positive ID, or a null
                // member, leaves nothing behind from the previous one.
                ConsumerID = null;
                ConsumerMemberID = null;
                MembershipID = null;
                MembershipAgeGroupID = null;
                MembershipPriceID = null;

                // False when consumerMember is null or its ID is zero or below, since the lifted
                // comparison with null gives false.
                if (consumerMember?.ID > 0)
                {
                    ConsumerID = consumerMember.ID;
                    ConsumerMemberID = consumerMember.ConsumerMemberID;//by default always > 0
                    MembershipID = consumerMember.MembershipID;
                    MembershipAgeGroupID = consumerMember.MembershipAgeGroupID;
                    MembershipPriceID = consumerMember.MembershipPriceID;
                } 

                // Contact and membership names are copied even when the ID check fails; a null
                // member sets them all to null.
                ContactName = consumerMember?.Name;
                ContactMobile = consumerMember?.Mobile;
                ContactEmail = consumerMember?.Email;
                MembershipAgeGroup_Name = consumerMember?.MembershipAgeGroup_Name;
                Membership_Name = consumerMember?.Membership_Names;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public void SetBookingItemPrice(BookingItemConsumerMemberPrice price, decimal priceCoefficient)
        {
            try
            {
                BookingItemConsumerMemberPrice = price;
                BookingItemPriceID = BookingItemConsumerMemberPrice?.ID;
                // Always the undivided price; to halve it for a double participant, call
                // ApplyPrice(true, ...) afterwards.
                ApplyPrice(false, priceCoefficient);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }


        public void ApplyPrice(bool isDivided, decimal priceCoefficient)
        {
            const int divider = 2;

            try
            {
                // With no record, or a record without a price, Price becomes null instead of zero.
                // Example: a price of 40 with coefficient 1.5 gives 60 undivided and 30 divided.
                if (BookingItemConsumerMemberPrice?.Price != null)
                {
                    if (isDivided)
                    {
                        //when the BookingItem Double Member is checked and price is divided, we then affect the coefficient then divide the price
                        Price = (BookingItemConsumerMemberPrice.Price * priceCoefficient) / divider;
                    }
                    else
                    {
                        //when the BookingItem Double Member is checked and price is NOT divided, we take the full price and apply the coefficient
                        Price = BookingItemConsumerMemberPrice.Price * priceCoefficient;
                    }
                }
                else
                {
                    Price = null;
                }
            } catch (Exception ex)
            {
                // Unlike the other methods, errors here are handled and not rethrown, so Price may
                // stay at its earlier value.
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion
    }
}
