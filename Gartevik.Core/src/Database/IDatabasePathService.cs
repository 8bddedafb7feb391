/*
 * Exposes one method that returns the database path as a string.
 */
namespace Gartevik.Core.Database
{
    public interface IDatabasePathService
    {
        string GetDatabasePath();
    }
}
