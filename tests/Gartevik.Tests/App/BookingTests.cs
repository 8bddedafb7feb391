/*
 * Tests the Booking model's derived properties. It covers the status text and the editable and
 * payable flags for each status, and ownership against the current consumer ID. It also covers the
 * price coefficient for two duration patterns.
 */
using System;
using Gartevik.Models;
using Xunit;
using MobileApp = Gartevik.MobileConsumer.App;

namespace Gartevik.Tests.App
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class BookingTests
    {
        public BookingTests()
        {
            TestApp.Start();
            // Makes 42 the current consumer ID, which differs from the 7 used in the ownership
            // test.
            MobileApp.SettingsService.ConsumerID = 42;
        }

        [Theory]
        [InlineData(1, "Upcoming", true, false)]
        [InlineData(2, "RequireApproval", true, false)]
        [InlineData(3, "Cancelled", false, false)]
        [InlineData(4, "Completed", false, false)]
        [InlineData(5, "Expired", false, false)]
        [InlineData(6, "AwaitingPayment", true, true)]
        [InlineData(99, "", false, false)]
        public void The_status_gives_the_text_and_what_the_owner_may_do(int statusID, string text, bool isEditable, bool isPayable)
        {
            // Statuses 1, 2 and 6 are editable and only 6 is payable; an unknown status such as 99
            // gives empty text and neither flag.
            var booking = new Booking { SystemBookingStatusID = statusID };

            Assert.Equal(text, booking.Status_Description);
            Assert.Equal(isEditable, booking.IsEditable);
            Assert.Equal(isPayable, booking.IsPayable);
        }

        [Fact]
        public void Another_consumers_booking_can_be_neither_edited_nor_paid()
        {
            // Status 6 alone would be editable and payable, but ConsumerID and CreatedBy of 7 are
            // not the current consumer.
            var booking = new Booking { SystemBookingStatusID = 6, ConsumerID = 7, CreatedBy = 7 };

            Assert.False(booking.IsOwner);
            Assert.False(booking.IsEditable);
            Assert.False(booking.IsPayable);
        }

        [Fact]
        public void An_hourly_booking_is_priced_per_minimum_duration_and_other_patterns_once()
        {
            var start = new DateTimeOffset(2030, 5, 1, 10, 0, 0, TimeSpan.Zero);
            var hourly = new BookingItem { BookingDurationPatternID = 1, MinimumBookingDuration_TotalMinutes = 60 };
            var nightly = new BookingItem { BookingDurationPatternID = 6, MinimumBookingDuration_TotalMinutes = 60 };

            // Hourly: 90 minutes over a 60-minute minimum gives 1.5. The nightly item, pattern 6,
            // stays at 1 even over two days.
            Assert.Equal(1.5m, new Booking { BookingItem = hourly, StartAt = start, EndAt = start.AddMinutes(90) }.BookingPriceCoefficient);
            Assert.Equal(1m, new Booking { BookingItem = nightly, StartAt = start, EndAt = start.AddDays(2) }.BookingPriceCoefficient);
        }
    }
}
