/*
 * Drives the booking services against the class's own seeded server, as the app's booking pages
 * do. It signs in, reads a bookable item and its outlet, takes the first free hourly slot, saves a
 * booking there and checks that the slot is taken. It then checks that a copy for the same slot is
 * refused, cancels the booking and checks that the slot is free again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Helpers;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    /// <summary>
    /// Joining the headless collection shares the Forms platform and keeps the class's tests
    /// serial, and the class fixture gives them one fresh server.
    /// </summary>
    [Collection(HeadlessPlatformCollection.Name)]
    public class BookingServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public BookingServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// As NewBookingViewModel and its popup do: the item and its outlet, a free hourly slot in
        /// three days, the booking saved; then cancelled as BookingDetailViewModel does.
        /// </summary>
        [Fact]
        public void A_booking_takes_a_free_slot_shows_as_upcoming_and_is_cancelled() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var generic = Resolve<IGenericService>();
            var slots = Resolve<IBookingSlotService>();
            var bookings = Resolve<IBookingService>();
            var item = await generic.GetItemLiveAsync<BookingItem>(1);
            var outlet = await generic.GetItemLiveAsync<TenantOutlet>(item.TenantOutletID);
            // Three days ahead, or four when that is a Sunday (the club is closed).
            var day = DateTime.Today.AddDays(DateTime.Today.AddDays(3).DayOfWeek == DayOfWeek.Sunday ? 4 : 3);
            var slot = (await slots.GetItemsLiveAsync_Hourly(item.ID, day)).First(s => s.IsAvailable);

            var booking = new Booking();
            booking.SetBookingItem(item, outlet.UtcOffset);
            booking.SetDates(day, day, slot.StartTime, slot.EndTime);
            // The popup's save: the slot's time is the outlet's.
            var timeDifference = DateTimeOffset.Now.Offset - booking.UtcOffset;
            booking.StartAt = booking.StartAt.Value.Add(timeDifference).ToOffset(booking.UtcOffset);
            booking.EndAt = booking.EndAt.Value.Add(timeDifference).ToOffset(booking.UtcOffset);
            var saved = await bookings.InsertOrUpdate(booking);

            Assert.Equal((int)SystemBookingStatus.Upcoming, saved.SystemBookingStatusID);
            Assert.Contains(await bookings.GetUpcoming_V2(null, 10, 1, "StartAt", ApiSortOrder.ASC), b => b.GUID == booking.GUID);
            Assert.False((await slots.GetItemsLiveAsync_Hourly(item.ID, day)).Single(s => s.StartTime == slot.StartTime).IsAvailable);
            // The same slot again is refused with the code's message.
            Assert.Null(await bookings.InsertOrUpdate(CopyOf(booking)));
            // One message only, so the first save raised no alert.
            Assert.Equal(new[] { Translator.Translate("MSG_BookingDuplicate") }, Alerts);

            var cancelled = await bookings.CancelBooking(booking.GUID);

            Assert.True(cancelled.IsSuccessful);
            Assert.Equal((int)SystemBookingStatus.Cancelled, (await bookings.GetRecord(booking.GUID)).SystemBookingStatusID);
            Assert.DoesNotContain(await bookings.GetUpcoming_V2(null, 10, 1, "StartAt", ApiSortOrder.ASC), b => b.GUID == booking.GUID);
            Assert.True((await slots.GetItemsLiveAsync_Hourly(item.ID, day)).Single(s => s.StartTime == slot.StartTime).IsAvailable);
        });

        /// <summary>
        /// A zero ID and a new GUID make the copy a new booking, not an update, so the slot clash
        /// is all that can refuse it.
        /// </summary>
        private static Booking CopyOf(Booking booking)
        {
            var copy = booking.Clone();
            copy.ID = 0;
            copy.GUID = Guid.NewGuid();
            return copy;
        }
    }
}
