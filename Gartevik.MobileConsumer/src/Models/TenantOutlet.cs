/*
 * Models a tenant outlet with English and French texts, contact details, coordinates, rating,
 * bookable items and business hours. Plain data fields are auto-properties. The collections and
 * the UI-state values raise change notifications through the base model so bound views refresh.
 * Those UI-state values are a replacement icon, its flag, account status text and a favourite
 * flag. UtcOffset and DisplayRating are computed and excluded from JSON. The constructor starts
 * BusinessHours empty, and Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    public class TenantOutlet : BaseModel
    {
        private List<BookingItem> _bookingItems;

        private Core.Models.Media _newIconFile;
        private bool _hasNewIcon;

        private string _accountStatusText;

        private ObservableCollection<Occurrence> _businessHours;
        private bool _isFavorite;

        #region Simple Properties

        public string Name { get; set; }

        public string Description_EN { get; set; }
        public string Description_FR { get; set; }

        public string Bio_EN { get; set; }
        public string Bio_FR { get; set; }

        public string Address { get; set; }
        public string CityLocation { get; set; }

        public string ContactName { get; set; }
        public string ContactPhone { get; set; }
        public string ContactMobile { get; set; }
        public string ContactEmail { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public string IconUrl { get; set; }

        public int UtcOffsetInMinutes { get; set; }

        /// <summary>
        /// Converts the stored minute count; for example, 330 becomes 5 hours 30 minutes and -240
        /// becomes minus 4 hours.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public TimeSpan UtcOffset => TimeSpan.FromMinutes(UtcOffsetInMinutes);

        public int? CategoryID { get; set; }

        public bool IsPrivate { get; set; }

        public string PostalCode { get; set; }
        public int? CountryID { get; set; }
        public int? CurrencyID { get; set; }

        public int LicenceID { get; set; }
        public int TenantID { get; set; }

        public int CreatedBy { get; set; }
        public DateTimeOffset CreatedDate { get; set; }

        public int ModifiedBy { get; set; }
        public DateTimeOffset? ModifiedDate { get; set; }

        public decimal? Rating { get; set; }

        /// <summary>
        /// A null rating shows as the placeholder. Otherwise the value passes through ToDecimal(1)
        /// and is formatted with N1. That format gives exactly one decimal digit plus group
        /// separators in the current culture, so a whole rating such as 4 shows a trailing zero
        /// decimal.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string DisplayRating 
        {
            get
            {
                if (Rating == null)
                {
                    return "??";
                }
                else
                {
                    return ((decimal)Rating).ToDecimal(1).ToString("N1");
                } 
            } 
        }

        /// <summary>
        /// Replacing the whole list raises a notification, but adding to or removing from the
        /// existing List raises nothing.
        /// </summary>
        public List<BookingItem> BookingItems 
        {
            get => _bookingItems;
            set 
            {
                _bookingItems = value;
                OnPropertyChanged(nameof(BookingItems));
            } 
        }


        #region New Icon Properties

        /// <summary>
        /// NewIcon and HasNewIcon are independent; neither setter updates the other.
        /// </summary>
        public Core.Models.Media NewIcon
        {
            get => _newIconFile;
            set
            {
                _newIconFile = value;

                OnPropertyChanged(nameof(NewIcon));
            }
        }

        public bool HasNewIcon 
        { 
            get => _hasNewIcon;
            set
            {
                _hasNewIcon = value;

                OnPropertyChanged(nameof(HasNewIcon));
            } 
        }

        #endregion

        public string AccountStatusText 
        {
            get => _accountStatusText;
            set
            {
                _accountStatusText = value;

                OnPropertyChanged(nameof(AccountStatusText));
            }
        }

        public bool IsFavorite 
        { 
            get => _isFavorite; 
            set 
            {
                _isFavorite = value;
                OnPropertyChanged(nameof(IsFavorite));
            } 
        }

        /// <summary>
        /// As an ObservableCollection, added or removed items notify bound views by themselves.
        /// This setter only notifies when the whole collection is swapped.
        /// </summary>
        public ObservableCollection<Occurrence> BusinessHours 
        { 
            get => _businessHours; 
            set 
            {
                _businessHours = value;
                OnPropertyChanged(nameof(BusinessHours));
            } 
        }

        #endregion

        /// <summary>
        /// Shallow copy: the clone shares the same BookingItems list, BusinessHours collection and
        /// NewIcon object as the original, so changing their contents affects both.
        /// </summary>
        public TenantOutlet Clone()
        {
            try
            {
                return (TenantOutlet)this.MemberwiseClone();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// BusinessHours starts as an empty collection so items can be added without a null check,
        /// while BookingItems and NewIcon start null.
        /// </summary>
        public TenantOutlet()
        {
            try
            {
                BusinessHours = new ObservableCollection<Occurrence>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
