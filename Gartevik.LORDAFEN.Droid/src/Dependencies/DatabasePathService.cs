/*
 * Supplies the folder path where the local database lives, the Personal special folder; any
 * failure is logged through ExceptionHandler and then rethrown to the caller.
 */
using Gartevik.Core.Database;
using Gartevik.Core.Exceptions;
using System;

namespace Gartevik.LORDAFEN.Droid.Dependencies
{
    public class DatabasePathService : IDatabasePathService
    {
        public string GetDatabasePath()
        {
            try
            {
                var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return path;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
