/*
 * Holds the record of one logged exception; the constructor stamps the application ID and copies
 * UserID from the running app.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Models.Base;
using Xamarin.Forms;

namespace Gartevik.Core.Exceptions
{
    public class ExceptionLog : BaseModel
    {
        public int DeviceRegistrationID { get; set; }
        public int UserID { get; set; }        
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string ExtraInfo { get; set; }
        public DateTimeOffset LogDate { get; set; }
        public bool IsSynced { get; set; }
        public DateTime? SyncedDate { get; set; }
        public string ExceptionType { get; set; }
        public int SystemApplicationID { get; set; }

        public ExceptionLog()
        {
            this.SystemApplicationID = 4; // Mobile
            // Requires Application.Current to be a BaseApp when the record is built; otherwise
            // this throws NullReferenceException.
            this.UserID = (Application.Current as BaseApp).UserID;
        }
    }
}
