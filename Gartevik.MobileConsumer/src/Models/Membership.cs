using System.Collections.Generic;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// A membership the licence offers, with its age groups (each with its prices) as
    /// MembershipService joins them. IsSelected marks the one picked on the member request.
    /// </summary>
    public class Membership : BaseModel
    {
        private bool _isSelected;

        public string Name { get; set; }
        public List<MembershipAgeGroup> AgeGroups { get; set; } = new List<MembershipAgeGroup>();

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
