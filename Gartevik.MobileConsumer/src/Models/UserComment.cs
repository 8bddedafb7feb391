/*
 * A comment on a transaction of a given type, with author name and approval fields. Text notifies
 * on change. Two JSON-ignored flags report whether the current consumer wrote it and whether it
 * came from the back office.
 */
using Gartevik.Core.Models.Base;
using Gartevik.Shared.Enumerations;

namespace Gartevik.Models
{
    public class UserComment : BaseModelTable
    {
        string _text;

        public int SystemTransactionTypeID { get; set; }
        public int TransactionID { get; set; }

        public string Text {
            get => _text; 
            set 
            {
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public int SystemApplicationID { get; set; }

        public string CreatedBy_Name { get; set; }
        public bool IsApproved { get; set; }

        /// <summary>
        /// Compares the base model's CreatedBy with the settings service's consumer ID, read fresh
        /// on each access.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsSelfComment => CreatedBy == MobileConsumer.App.SettingsService.ConsumerID;

        [Newtonsoft.Json.JsonIgnore]
        public bool IsBackOfficeComment => SystemApplicationID == (int)SystemApplication.BackOffice;

        public UserComment() : base(MobileConsumer.App.SettingsService.ConsumerID)
        {

        }
    }
}
