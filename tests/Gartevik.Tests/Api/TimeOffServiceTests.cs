/*
 * Signs in as a pro at outlet 1 and builds a time-off period from picker values. It searches for
 * confirmed bookings that overlap that period, then saves the time off and lists the upcoming
 * ones. The search runs before the insert, and the saved entry must then appear in the upcoming
 * list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Extensions;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class TimeOffServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public TimeOffServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// As ProTimeOffViewModel for Bruno, pro at outlet 1: time off over Alice's court booking
        /// in two days (10:00-11:00) lists it as a conflict, is saved and shows as upcoming.
        /// </summary>
        [Fact]
        public void Time_off_lists_the_bookings_it_clashes_with_and_is_saved() => Run(async () =>
        {
            await SignInAsync("bruno@example.com", "4321");
            var day = DateTime.UtcNow.Date.AddDays(2);
            var timeOff = new TimeOff { Title = "Net repairs", TenantOutletID = 1, StartDatePicker = day, EndDatePicker = day, StartTimePicker = TimeSpan.FromHours(9), EndTimePicker = TimeSpan.FromHours(12) };
            // StartAt and EndAt are read below only after RefreshTimes has combined the date and
            // time pickers into them.
            timeOff.RefreshTimes();
            // Both bounds are formatted once, so every branch of the filter compares against the
            // same strings.
            string s = timeOff.StartAt.ToHttpParameterDateTime(true), e = timeOff.EndAt.ToHttpParameterDateTime(true);
            // A booking clashes if it starts or ends strictly inside the period, spans all of it,
            // or starts or ends exactly on a bound. For example, a 10:00-11:00 booking against
            // 09:00-12:00 matches the first branch.
            var conflicts = $"(TenantOutletID:equals:1):and:(SystemBookingStatusID:equals:{(int)EnumSystemBookingStatus.BookingConfirmed}):and:" +
                $"(((StartAt:strictly_greater_than:{s}):and:(StartAt:strictly_less_than:{e})):or:((EndAt:strictly_greater_than:{s}):and:(EndAt:strictly_less_than:{e})):or:" +
                $"((StartAt:strictly_less_than:{s}):and:(EndAt:strictly_greater_than:{e})):or:(StartAt:equals:{s}):or:(EndAt:equals:{e}))";

            // Sorting by StartAt gives a fixed order when several bookings clash.
            var clashes = await Resolve<IGenericService>().GetItemsLiveAsync_Search<Booking>(conflicts, sort_by: "StartAt", sort_order: ApiSortOrder.ASC);
            var saved = await Resolve<ITimeOffService>().Insert(timeOff);

            Assert.Equal(new[] { "BK000001" }, clashes.Select(b => b.TransactionNo));
            Assert.NotNull(saved);
            // Outlet 1 already had one upcoming time off; the new entry is listed ahead of it.
            Assert.Equal(new[] { "Net repairs", "Court resurfacing" }, (await Resolve<ITimeOffService>().GetUpcomingAsync(1)).Select(t => t.Title));
        });
    }
}
