using System;
using Gartevik.Core.Models.Base;

namespace Gartevik.Core.Models
{
    /// <summary>
    /// A notification in the user's inbox or arriving by push: its text, sender, date, read state,
    /// and the record it is about (SystemTransactionTypeID with ItemID or ItemGUID).
    /// </summary>
    public class MobileNotification : BaseModel
    {
        private bool _isRead;
        private DateTimeOffset? _dateRead;

        #region Properties

        public int MobileNotificationDetailID { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public DateTimeOffset? NotificationDateTime { get; set; }
        public string Sender_FullName { get; set; }
        public string IconUrl { get; set; }

        /// <summary>
        /// True when the notification opens a record; ActionButtonText is the button's label.
        /// </summary>
        public bool HasAction { get; set; }
        public string ActionButtonText { get; set; }

        public int? SystemTransactionTypeID { get; set; }
        public int? ItemID { get; set; }
        public Guid? ItemGUID { get; set; }

        public bool IsRead
        {
            get => _isRead;
            set
            {
                _isRead = value;
                OnPropertyChanged();
            }
        }

        public DateTimeOffset? DateRead
        {
            get => _dateRead;
            set
            {
                _dateRead = value;
                OnPropertyChanged();
            }
        }

        #endregion
    }
}
