using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Core.Database;
using SQLite;

namespace Gartevik.Core.LocalDatabases
{
    public class ExceptionLogDatabase : BaseLocalDatabase
    {      
        /// <summary>
        /// The base class reruns CreateOrAlterDatabase when the stored version is lower than this
        /// value.
        /// </summary>
        public override int SchemaVersion { get { return 2; } } // latest schema version. increase this if you alter database

        /// <summary>
        /// This name is joined to the platform database folder. Changing it opens a new, empty
        /// file.
        /// </summary>
        public override string DatabaseFileName { get { return "ExceptionLog.db"; } }

        public ExceptionLogDatabase()
        {

        }

        /// <summary>
        /// Runs inside the base class transaction. While SchemaVersion is 2, every run also deletes
        /// all stored exception logs.
        /// </summary>
        public override bool CreateOrAlterDatabase(SQLite.SQLiteConnection con)
        {
            // this method gets called when database is initialized

            // create table if not exists will create table if oesn't exists, do nothing otherwise
            con.CreateTable<Gartevik.Core.Exceptions.ExceptionLog>();

            // note that below piece of code should not be added after releasing first version
            // below code is just for development phase because database design changes frequently
            if (this.SchemaVersion == 2)
            {
                // empty whole table aheads of releasing new schema version, removing some columns, and adding some others
                con.DeleteAll<Gartevik.Core.Exceptions.ExceptionLog>();                
            }

            // Returning false keeps the stored version, so the next start retries, and it makes
            // the base class show an error dialog.
            return true;
        }
    }
}
