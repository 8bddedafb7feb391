using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// Category for booking items. Only IsSelected raises change notification; items that take
    /// bookings only by phone or only through an external planning URL are marked with a flag plus
    /// the matching value.
    /// </summary>
    public class Category: BaseModel
    {
        private bool _isSelected;
        public string Name { get; set; }
        public int? ParentID { get; set; }
        public int? Level { get; set; }
        public string Description { get; set; }
        public string IconUrl { get; set; }
        public bool IsActive { get; set; }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each "only" flag comes with its own value: PhoneNumberBooking for phone, PlanningUrl for
        /// the URL.
        /// </summary>
        public bool IsPhoneCallBookingOnly { get; set; }
        public string PhoneNumberBooking { get; set; }
        public bool IsUrlPlanningOnly { get; set; }
        public string PlanningUrl { get; set; }
    }
}
