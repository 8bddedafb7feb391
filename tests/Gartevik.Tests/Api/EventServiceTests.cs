/*
 * Marks the signed-in consumer as going to event 2 and then as not going. After each step the
 * event is read back, first through GetRecord and then through GetSlotsAsync, to check the
 * attendance flag and the free seats.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class EventServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public EventServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>As EventViewModel.ChangeAttendance: going takes a seat of event 2 (ten seats), not going gives it back.</summary>
        [Fact]
        public void Going_and_not_going_change_the_attendance_and_the_seats() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var attendances = Resolve<IEventAttendanceService>();
            var events = Resolve<IEventService>();

            // Takes one seat: ten minus one leaves the 9 checked below.
            var going = await attendances.InsertOrUpdate(new EventAttendance { ConsumerID = Settings.ConsumerID, EventID = 2, IsAttending = true, NbOfSeats = 1 });

            var ev = await events.GetRecord(2);
            Assert.True(ev.IsAttending);
            Assert.Equal(9, ev.AvailableSeats);
            var rows = await Resolve<IGenericService>().GetItemsLiveAsync_Search<EventAttendance>("(EventID:equals:2)");
            Assert.Equal(going.GUID, rows.Single(a => a.IsAttending).GUID);

            // Passing the GUID from the first insert updates that attendance row instead of adding
            // a second one.
            Assert.NotNull(await attendances.InsertOrUpdate(new EventAttendance { GUID = going.GUID, ConsumerID = Settings.ConsumerID, EventID = 2, IsAttending = false, NbOfSeats = 1 }));

            // Reads the event back through the slot listing for the next seven days; event 2 must
            // fall inside that window for Single to find it.
            ev = (await events.GetSlotsAsync(3, DateTimeOffset.Now, DateTimeOffset.Now.AddDays(7))).Single(e => e.ID == 2);
            Assert.False(ev.IsAttending);
            Assert.Equal(10, ev.AvailableSeats);
        });
    }
}
