using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SQLite;

namespace Gartevik.Core.Models.Base
{
    /// <summary>
    /// Base of every model: an integer ID (the SQLite key of the local tables), a GUID that
    /// identifies the record across devices, and property-change notification for bindings.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Server row ID; 0 for a record the server has not stored yet.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Identifies the record on every device and is the key of the local SQLite tables
        /// (Connection.Find by GUID); ObjectExtensions.AddOrReplace and Remove match on it.
        /// </summary>
        [PrimaryKey]
        public Guid GUID { get; set; }

        /// <summary>
        /// Text a picker shows for this item; display only, never stored.
        /// </summary>
        [Ignore]
        public string PickerDisplayText { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// A new record gets a GUID of its own; a record read from the server or a table gets the
        /// stored one.
        /// </summary>
        public BaseModel()
        {
            GUID = Guid.NewGuid();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged; without an argument it names the calling property.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
