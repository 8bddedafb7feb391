using Gartevik.Core.Database;
using SQLite;

namespace Gartevik.MobileConsumer
{
    /// <summary>
    /// The app's local SQLite database (App.LocalDatabase), for the data services that keep rows
    /// on the device; such a service creates its table when it first downloads its rows
    /// (DownloadItemsAsync).
    /// </summary>
    public class MobileConsumerDatabase : BaseLocalDatabase
    {
        /// <summary>
        /// Increase this when a table is added or changed here, so CreateOrAlterDatabase runs
        /// again.
        /// </summary>
        public override int SchemaVersion { get { return 1; } }

        public override string DatabaseFileName { get { return "Gartevik.db"; } }

        /// <summary>
        /// Runs inside the base class transaction. Every data service of the app is made with
        /// isLocalData false, so there is no table to create yet.
        /// </summary>
        public override bool CreateOrAlterDatabase(SQLiteConnection con)
        {
            return true;
        }
    }
}
