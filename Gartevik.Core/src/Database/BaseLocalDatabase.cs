using SQLite;
using System;
using System.IO;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models.Base;
using Gartevik.Core.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gartevik.Core.Database
{    
    /// <summary>
    /// One SQLite file per subclass. A single DatabaseParameter row stores the schema version
    /// already applied, and the file is opened from the constructor.
    /// </summary>
    public abstract class BaseLocalDatabase
    {
        public abstract int SchemaVersion { get; }
        public abstract string DatabaseFileName { get; } 

        // Trying to have both Asynch and NON-asynch (Sync) connections here because:

        // Async conneciton does not take care of locking the database, so it's up to developer to write required lock/unlock codes,
        // or using sqlite connections which does locking and throwing busy exception. 

        // Although sqlite connection can handle locking, but it's slow as it's called on sqlite thread.
        // therefore, I keep both to switch between, with performance in mind. for example:
        //
        // if have data to insert below 30, insert them on sync thread (faster as opposed to async when inserting less than 30)
        //     otherwise, insert on async thread.        
        public SQLiteAsyncConnection ConnectionAsync { get; set; }
        public SQLiteConnection Connection { get; set; }

        /// <summary>
        /// The constructor swallows exceptions, so check this before using Connection or
        /// ConnectionAsync.
        /// </summary>
        public bool IsInitialized { get; private set; }  // returns true if database is opened (initialized) successfully
                
        public DatabaseParameter DatabaseParameter { get; set; }

        public abstract bool CreateOrAlterDatabase(SQLiteConnection con); // returns true if it's successful

        #region Initialize

        /// <summary>
        /// The virtual and abstract members run here, before the subclass constructor body.
        /// SchemaVersion and DatabaseFileName must not depend on subclass constructor state.
        /// </summary>
        public BaseLocalDatabase()
        {
            try
            {
                IsInitialized = false;
                InitializeDatabase();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        public virtual void InitializeDatabase()
        {
            // i think we don't need to call it multiple times, so make sure it's called one at App's Initialize method
            try
            {                
                ConfigDatabase();
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                // Failures are logged, and IsInitialized stays false.
                ExceptionHandler.HandleException(ex);
            }
        }

        private void ConfigDatabase()
        {
            try
            {
                // Checked before any connection is opened, because opening creates the file and
                // would make it always appear to exist.
                var dbExists = DbExists();
                var checkParameterSchemaVersion = false;

                ConnectionAsync = InitializeDatabaseAsyncConnection(); 
                Connection = InitializeDatabaseConnection(); 

                // Creates the parameter table and row if they are missing, so the version can be
                // read. A new file stores 0.
                InitializeParameter(this.Connection);
                Connection.Commit();
                
                // A new file always runs CreateOrAlter. An existing file runs it only when the
                // stored version is lower: stored 1 with SchemaVersion 2 runs it, and stored 2
                // skips it.
                checkParameterSchemaVersion = dbExists ? this.DatabaseParameter.CurrentSchemaVersion < this.SchemaVersion : true;

                if (checkParameterSchemaVersion)
                {
                    var dbCreateAlterResult = CreateOrAlterDatabaseInternal();

                    if (dbCreateAlterResult == false)
                    {
                        // This failure does not throw, so IsInitialized still becomes true.
                        CoreMessageDialog.Show("An error occured while setting up database.", "Error", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private bool DbExists()
        {
            try
            {
                var dbExists = true;

                try
                {
                    var path = GetDatabaseFilePath();
                    dbExists = System.IO.File.Exists(path);
                }
                catch (Exception ex)
                {
                    // An unresolved path is treated as a new database. Opening a connection
                    // afterwards then fails on the same path.
                    dbExists = false;
                }

                return dbExists;
            }
            catch (Exception ex)
            {                
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private string GetDatabaseFilePath()
        {
            try
            {
                return Path.Combine(DependencyService.Get<IDatabasePathService>().GetDatabasePath(), this.DatabaseFileName);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private SQLiteAsyncConnection InitializeDatabaseAsyncConnection()
        {
            try
            {
                // The second argument stores DateTime values as ticks. Both connections must use
                // the same setting so that DateTime columns read back the same way.
                return new SQLiteAsyncConnection(GetDatabaseFilePath(), true);                
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private SQLiteConnection InitializeDatabaseConnection()
        {
            try
            {
                return new SQLiteConnection(GetDatabaseFilePath(), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private bool CreateOrAlterDatabaseInternal()
        {
            try
            {
                var ok = false;

                // The schema change and the version update commit together. An exception rolls
                // back both, so the version is recorded only after the schema work has succeeded.
                this.Connection.RunInTransaction(() =>
                {
                    ok = this.CreateOrAlterDatabase(this.Connection);

                    if (ok)
                    {
                        this.InitializeParameter(this.Connection, true);
                    }
                });

                return ok;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Keeps a single parameter row and reads the first row. With updateSchemaVersion, it
        /// writes SchemaVersion into that row.
        /// </summary>
        private void InitializeParameter(SQLiteConnection con, bool updateSchemaVersion = false) // use sync connection
        {
            try
            {
                con.CreateTable<DatabaseParameter>();

                this.DatabaseParameter = con.Table<DatabaseParameter>().FirstOrDefault();

                if (this.DatabaseParameter == null)
                {
                    this.DatabaseParameter = new DatabaseParameter();
                    // 0 is below any positive SchemaVersion, so a new file always goes through
                    // CreateOrAlterDatabase.
                    this.DatabaseParameter.CurrentSchemaVersion = 0; // hack later to insert into table
                    con.Insert(this.DatabaseParameter);
                }

                if (updateSchemaVersion)
                {
                    this.DatabaseParameter.CurrentSchemaVersion = this.SchemaVersion;
                    con.Update(this.DatabaseParameter);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }

    /// <summary>
    /// Stored as one row per database file by InitializeParameter.
    /// </summary>
    public class DatabaseParameter : BaseModel
    {
        public int CurrentSchemaVersion { get; set; }
        public DateTime? LastSyncAt { get; set; }
    }
}
