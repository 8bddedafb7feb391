using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// The price of a membership age group for a duration in months.
    /// </summary>
    public class MembershipPrice : BaseModel
    {
        private bool _isSelected;

        public int MembershipAgeGroupID { get; set; }
        public int DurationInMonth { get; set; }
        public decimal Price { get; set; }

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
