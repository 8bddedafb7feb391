/*
 * Books a night of item 2 through the booking service, then raises a payment request for the
 * amount due. It checks that the request stays unpaid through Insert, GetRecord and
 * ListByTransaction. The item and outlet are loaded first because SetBookingItem needs the
 * outlet's UTC offset. The night is taken from the daily slot list, so no fixed date is needed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class PaymentRequestServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public PaymentRequestServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// A night in the sea-view room (item 2, paid up front) awaits payment; the request made
        /// as BookingPaymentViewModel does, by card through the gateway, stays unpaid.
        /// </summary>
        [Fact]
        public void A_payment_request_for_an_upfront_booking_stays_unpaid() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var generic = Resolve<IGenericService>();
            var item = await generic.GetItemLiveAsync<BookingItem>(2);
            var outlet = await generic.GetItemLiveAsync<TenantOutlet>(item.TenantOutletID);
            // Takes the first available night after today, so the booking is always in the future.
            var night = (await Resolve<IBookingSlotService>().GetItemsLiveAsync_Daily(item.ID, Gartevik.Shared.Enumerations.SystemDurationPattern.NightlyRange)).First(s => s.IsAvailable && s.Date > DateTime.Today).Date.Value;
            var booking = new Booking();
            // Must run before SetDates and the two offset rewrites below, which read
            // booking.UtcOffset.
            booking.SetBookingItem(item, outlet.UtcOffset);
            booking.SetDates(night, night.AddDays(1), null, null);
            // Keeps the wall-clock time but restates it at the outlet's offset, for example 14:00
            // stays 14:00 at the outlet's offset rather than the machine's.
            booking.StartAt = new DateTimeOffset(booking.StartAt.Value.DateTime, booking.UtcOffset);
            booking.EndAt = new DateTimeOffset(booking.EndAt.Value.DateTime, booking.UtcOffset);
            booking = await Resolve<IBookingService>().InsertOrUpdate(booking);
            // An item paid up front leaves the new booking awaiting payment, with a deadline for
            // that payment.
            Assert.Equal((int)SystemBookingStatus.AwaitingPayment, booking.SystemBookingStatusID);
            Assert.NotNull(booking.UpfrontPaymentDeadlineDateTime);

            var requests = Resolve<IPaymentRequestService>();
            // Links the request to the booking by ID, GUID and number, and asks for the whole
            // amount due.
            var request = await requests.Insert(new PaymentRequest
            {
                SystemTransactionTypeID = (int)SystemTransactionType.Booking, SystemAccountingTransactionTypeID = (int)SystemAccountingTransactionType.System_DUE,
                TransactionID = booking.ID, TransactionGUID = booking.GUID, Transaction_TransactionNo = booking.TransactionNo, Amount = booking.AmountDue,
                Reference = booking.TransactionNo, ConsumerID = Settings.ConsumerID, TenantOutletID = booking.TenantOutletID, PaymentModeID = 2, PaymentMethodID = 1
            });

            Assert.False(request.IsPaid);
            // The server returns a payment URL even though nothing has been paid yet.
            Assert.NotEmpty(request.Interface_PaymentRequestUrl);
            Assert.False((await requests.GetRecord(request.GUID)).IsPaid);
            // Exactly one request is listed for the booking, and it is neither paid nor cancelled.
            Assert.Equal(new[] { (false, false) }, (await requests.ListByTransaction(booking.GUID)).Select(p => (p.IsPaid, p.IsCancelled)));
        });
    }
}
