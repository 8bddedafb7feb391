/*
 * Checks the consumer alert inbox on the test server. The signed-in consumer sees three seeded
 * alerts newest first, with the two newest unread, and after MarkAllAsRead every alert returned is
 * read.
 */
using System.Linq;
using System.Threading.Tasks;
using Gartevik.MobileConsumer.Services;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class AlertServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public AlertServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>As AlertListViewModel: Alice's three alerts, newest first, two unread until all are marked read.</summary>
        [Fact]
        public void The_inbox_lists_the_consumers_alerts_and_marks_them_all_read() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var alerts = Resolve<IMobileNotificationService>();

            var inbox = await alerts.GetInboxLiveAsync(30, 1);

            Assert.Equal(new[] { "Booking confirmed", "New article", "Welcome to Gartevik" }, inbox.Select(n => n.Subject));
            // Read flags follow the order of the subjects above, so only the oldest alert starts
            // as read.
            Assert.Equal(new[] { false, false, true }, inbox.Select(n => n.IsRead));

            await alerts.MarkAllAsRead();

            Assert.All(await alerts.GetInboxLiveAsync(30, 1), n => Assert.True(n.IsRead));
            // With 2 as the second argument nothing comes back, because all three alerts were
            // returned by the first call.
            Assert.Empty(await alerts.GetInboxLiveAsync(30, 2));
        });
    }
}
