using System;

namespace Gartevik.Core.Models.Base
{
    /// <summary>
    /// Base of the models stored as server tables: who created and changed the record and when,
    /// online and offline, and whether it is active or deleted.
    /// </summary>
    public class BaseModelTable : BaseModel
    {
        #region Properties

        public int CreatedBy { get; set; }
        public DateTimeOffset? CreatedDate { get; set; }
        public DateTimeOffset? CreatedDateOffline { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTimeOffset? ModifiedDateOffline { get; set; }
        public DateTimeOffset? LastModifiedDate { get; set; }
        public bool IsActive { get; set; } = true;
        public bool IsDeleted { get; set; }

        #endregion

        #region Constructors

        public BaseModelTable()
        {
        }

        /// <summary>
        /// A new record created by the given user.
        /// </summary>
        public BaseModelTable(int createdBy)
        {
            CreatedBy = createdBy;
        }

        #endregion
    }
}
