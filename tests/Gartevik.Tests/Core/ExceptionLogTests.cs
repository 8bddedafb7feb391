/*
 * Checks that ExceptionHandler.LogException writes rows to the exception-log database that BaseApp
 * holds in the fixture's data folder. Each test makes a LoggingApp so that BaseApp sets up the
 * database. A GUID marker in each message picks out that test's rows from any rows written
 * earlier.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xunit;

namespace Gartevik.Tests.Core
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class ExceptionLogTests
    {
        /// <summary>
        /// The app as far as BaseApp goes (its ExceptionLogDatabase); the app's own start is not
        /// needed here.
        /// </summary>
        private class LoggingApp : BaseApp
        {
            public override void InitApp()
            {
            }
        }

        [Fact]
        public void LogException_stores_the_exception_and_its_inner_one_in_the_database_file()
        {
            new LoggingApp();
            var marker = Guid.NewGuid().ToString();

            ExceptionHandler.LogException(new InvalidOperationException("outer " + marker, new ArgumentException("inner " + marker)));

            // All rows are loaded and then filtered in memory on the marker at the end of each
            // message.
            var rows = BaseApp.ExceptionLogDatabase.Connection.Table<ExceptionLog>().ToList().Where(x => x.Message.EndsWith(marker)).ToList();
            // The inner exception gets a row of its own; sorting by text keeps the check
            // independent of the order in which the rows were inserted.
            Assert.Equal(new[] { "inner " + marker, "outer " + marker }, rows.Select(x => x.Message).OrderBy(x => x));
            Assert.Contains(rows, x => x.ExceptionType == typeof(InvalidOperationException).ToString() && !x.IsSynced);
            Assert.True(File.Exists(Path.Combine(HeadlessPlatformFixture.DataFolder, "ExceptionLog.db")));
        }

        [Fact]
        public void A_network_failure_is_not_logged()
        {
            new LoggingApp();
            var marker = Guid.NewGuid().ToString();

            // An HttpRequestException is treated as a network failure and writes no row.
            ExceptionHandler.LogException(new HttpRequestException(marker));

            Assert.DoesNotContain(BaseApp.ExceptionLogDatabase.Connection.Table<ExceptionLog>().ToList(), x => x.Message == marker);
        }
    }
}
