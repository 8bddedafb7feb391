/*
 * An age group of one membership, holding its prices. IsSelected raises change notifications so a
 * bound tick follows the selection; the other properties are plain data.
 */
using System.Collections.Generic;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// An age group of a membership, with its prices.
    /// </summary>
    public class MembershipAgeGroup : BaseModel
    {
        private bool _isSelected;

        public int MembershipID { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so prices can be added or iterated without a
        /// null check.
        /// </summary>
        public List<MembershipPrice> Prices { get; set; } = new List<MembershipPrice>();

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }
    }
}
