/*
 * Drives the app's booking detail, payment, booking history and accounting view models through the
 * real navigation service and a headless Xamarin.Forms shell, against a backend that each test
 * instance creates for itself. Each test signs in first, opens a page by navigating, then calls
 * Show to enable it on the platform and make it appear, since no renderer runs here. Each test
 * then runs view-model commands, waits with WaitFor, and asserts on the view model, on the
 * recorded Alerts and Toasts, and on the backend rows in Server.State. Show records every page in
 * the static Shown list, and Dispose makes those pages disappear before the backend is torn down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Gartevik.Core.Enumerations;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views;
using Gartevik.Shared.Enumerations;
using Gartevik.Tests.Api;
using GartevikApi;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Jobs
{
    /// <summary>
    /// Jobs 10 (booking detail), 11 (payment), 12 (my bookings) and 17 (accounting), signed in as
    /// alice@example.com on the app's shell, each on a fresh backend replacement.
    /// </summary>
    [Collection(HeadlessPlatformCollection.Name)]
    public class BookingManagementJobTests : ApiTestBase, IDisposable
    {
        /// <summary>
        /// Seeded bookings. Job 10 shows the first as BK000001, the booking history lists the
        /// second as BK000002, and the third as BK000004, the yoga class.
        /// </summary>
        private static readonly Guid TennisBooking = new Guid("44444444-0000-4000-8000-000000000001");
        private static readonly Guid CompletedBooking = new Guid("44444444-0000-4000-8000-000000000002");
        private static readonly Guid YogaBooking = new Guid("44444444-0000-4000-8000-000000000004");

        /// <summary>
        /// Created by the public constructor and kept here so Dispose can release it after the base
        /// class has finished with it.
        /// </summary>
        private readonly ApiServerFixture _fixture;
        /// <summary>
        /// Static, so it outlives a single test instance. Dispose empties it after each test, and
        /// tests in one xUnit collection do not run in parallel, so it only ever holds the current
        /// test's pages.
        /// </summary>
        private static readonly List<Page> Shown = new List<Page>();

        /// <summary>
        /// xUnit calls this constructor once per test, so every test gets a new ApiServerFixture
        /// and so a backend of its own.
        /// </summary>
        public BookingManagementJobTests() : this(new ApiServerFixture())
        {
        }

        /// <summary>
        /// Chaining lets the one fixture instance go both to ApiTestBase and into _fixture, which a
        /// field initializer or a base call alone could not do.
        /// </summary>
        private BookingManagementJobTests(ApiServerFixture fixture) : base(fixture)
        {
            _fixture = fixture;
            // Runs when each test instance is built, before any test step.
            ViewModelLocator.CleanupAll();
        }

        /// <summary>The pages shown disappear, as when the app closes, so no payment status check polls on.</summary>
        public new void Dispose()
        {
            // Raised inside Run, like the other page calls in these tests. A page that never got
            // Disappearing would keep polling the payment status after the test.
            Run(() => Shown.ForEach(page => page.SendDisappearing()));
            // Cleared so the next test instance does not send Disappearing to pages from this one
            // again.
            Shown.Clear();
            // The base is disposed before the fixture it was built on. Because the class names
            // IDisposable in its own base list, this hiding Dispose is the one xUnit calls through
            // the interface.
            base.Dispose();
            _fixture.Dispose();
        }

        #region Helpers

        /// <summary>
        /// Resolved again on every access rather than cached, so each test uses the service of its
        /// own sign-in.
        /// </summary>
        private static INavigationService Navigation => Resolve<INavigationService>();

        /// <summary>
        /// If the last entry of the navigation stack is null, the shell's current page is used
        /// instead. Last() throws if the stack is empty.
        /// </summary>
        private static Page TopPage => Shell.Current.Navigation.NavigationStack.Last() ?? Shell.Current.CurrentPage;

        /// <summary>Signs in and opens the shell, as the app does after LoginView, once it has loaded its menu.</summary>
        private async Task StartSignedInAsync()
        {
            // Signs in as the seeded consumer. Every backend call below needs this session.
            await SignInAsync("alice@example.com", "1234");
            // Navigation can only be initialized after sign-in, because it builds the shell the
            // later page lookups go through.
            await Navigation.InitializeAsync();
            // The shell's view model is busy while it loads the menu. Waiting here keeps later
            // shell-item switches from racing that load.
            WaitFor(() => !((AppShellViewModel)Shell.Current.BindingContext).IsBusy);
        }

        /// <summary>The renderer's part: the page joins the platform and appears.</summary>
        private static T Show<T>(Page page)
        {
            // No renderer attaches the page in a headless run, so the page is enabled here, then
            // made to appear so its view model starts loading.
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            // Recorded so Dispose can make the page disappear.
            Shown.Add(page);
            // The cast throws if the page's binding context is not of type T, so callers must name
            // the view model the page really has.
            return (T)page.BindingContext;
        }

        /// <summary>Opens a booking's detail page as HomeViewModel and QueryBookingViewModel do.</summary>
        private static async Task<BookingDetailViewModel> OpenBookingAsync(Guid guid)
        {
            // The booking is fetched through the app's service, so the page receives the same
            // model the app would pass, not the raw backend row.
            var booking = await Resolve<IBookingService>().GetRecord(guid);
            await Navigation.NavigateToAsync<BookingDetailViewModel>(new BookingDetailViewModelParameter { Booking = booking });
            var detail = Show<BookingDetailViewModel>(TopPage);
            // Both values are loaded after the page appears. Asserting before both are set would
            // fail at random.
            WaitFor(() => detail.BookingItem != null && detail.TenantOutlet != null);
            return detail;
        }

        /// <summary>A booking of alice's stored on the backend (test data).</summary>
        private JsonObject AddBooking(int itemID, DateTimeOffset start, TimeSpan length, SystemBookingStatus status, decimal amountDue = 0)
        {
            // The booking copies its outlet, tenant, price and currency symbol from this item, so
            // it shows up under the item's categories.
            var item = Server.State.ById("BookingItem", itemID);
            // ConsumerID 1 is the signed-in consumer. IsUpfrontPaymentRequired is set only when
            // amountDue is above 0, so a default call gives a booking with nothing to pay.
            var row = Server.State.Insert("Booking", Json.Obj()
                .Set("BookingItemID", itemID).Set("TenantOutletID", item.Int("TenantOutletID")).Set("TenantID", item.Int("TenantID"))
                .Set("ConsumerID", 1).Set("ContactName", "Alice Martin").Set("StartAt", start).Set("EndAt", start + length)
                .Set("SystemBookingStatusID", (int)status).Set("Price", item.Dec("Price")).Set("AmountDue", amountDue).Set("AmountPaid", 0m)
                .Set("IsPaid", false).Set("IsUpfrontPaymentRequired", amountDue > 0).Set("CurrencyID", 1).Set("Currency_Symbol", item.Str("Currency_Symbol"))
                .Set("BookingParticipants", new JsonArray()).Set("BookingProducts", new JsonArray()).Set("BookingPayments", new JsonArray()), 1);
            // The number follows the new row's id, padded to six digits: id 7 gives "BK000007".
            // The payment reference is asserted against the same pattern.
            return row.Set("TransactionNo", "BK" + row.Id().ToString("000000"));
        }

        /// <summary>
        /// Reads the backend row directly. Value throws if the status column is null.
        /// </summary>
        private int StatusOf(Guid guid) => Server.State.ByGuid("Booking", guid).Int("SystemBookingStatusID").Value;

        #endregion

        #region Job 10: booking detail

        /// <summary>
        /// Job 10: the upcoming tennis booking opened, cancelled after the confirmation; the
        /// backend holds it cancelled and the app is back on the shell.
        /// </summary>
        [Fact]
        public void Job10_An_upcoming_booking_is_cancelled_from_its_detail_page() => Run(async () =>
        {
            // The tennis booking is seeded as Upcoming, so the cancel path is open to it.
            await StartSignedInAsync();
            var detail = await OpenBookingAsync(TennisBooking);
            Assert.Equal(("BK000001", "Upcoming", "Tennis court 1", "Harbour Sports Club"),
                (detail.Booking.TransactionNo, detail.Booking.Status_Description, detail.BookingItem.Name, detail.TenantOutlet.Name));

            // The confirmation and the result are both alerts, and the recorded alerts let the
            // command go on without a tap.
            detail.CommandCancelBooking.Execute(null);
            // Waiting for the detail page to leave means the cancel has finished, so the backend
            // status read next is final.
            WaitFor(() => !(TopPage is BookingDetailView));

            Assert.Equal(new[] { Translator.Translate("MSG_ConfirmCancelBooking"), Translator.Translate("MSG_BookingHasBeenCancelled") }, Alerts);
            Assert.Equal((int)SystemBookingStatus.Cancelled, StatusOf(TennisBooking));
        });

        /// <summary>
        /// Inside the item's 24-hour cancellation window the backend's refusal is shown and the
        /// booking stays; once the item no longer allows member booking, cancel and reschedule are
        /// refused with the code's message before anything is asked.
        /// </summary>
        [Fact]
        public void A_cancel_is_refused_inside_the_cancellation_window_and_for_an_item_members_may_not_book() => Run(async () =>
        {
            // The booking starts three hours from now on item 1, inside the 24-hour window, so the
            // backend refuses the cancel.
            var soon = AddBooking(1, DateTimeOffset.Now.AddHours(3), TimeSpan.FromHours(1), SystemBookingStatus.Upcoming).Guid("GUID").Value;
            await StartSignedInAsync();
            var detail = await OpenBookingAsync(soon);

            detail.CommandCancelBooking.Execute(null);
            // The first alert is the confirmation, the second the backend's refusal.
            WaitFor(() => Alerts.Count == 2);

            Assert.Equal("A booking can be cancelled up to 24 hours before it starts.", Alerts[1]);
            Assert.Equal((int)SystemBookingStatus.Upcoming, StatusOf(soon));
            Assert.IsType<BookingDetailView>(TopPage);

            // Cleared so the counts below only cover the second half of the test.
            Alerts.Clear();
            detail.CommandGoBack.Execute(null);
            WaitFor(() => !(TopPage is BookingDetailView));
            // Changed on the server side. The tennis booking is then opened again, so the page
            // reads the item with member booking switched off.
            OnServer(() => Server.State.ById("BookingItem", 1).Set("AllowMemberBooking", false));
            detail = await OpenBookingAsync(TennisBooking);
            detail.CommandCancelBooking.Execute(null);
            // Only one alert per command: with member booking off, no confirmation is asked before
            // the refusal.
            WaitFor(() => Alerts.Count == 1);
            detail.CommandRescheduleBooking.Execute(null);
            WaitFor(() => Alerts.Count == 2);

            Assert.Equal(Enumerable.Repeat(Translator.Translate("MSG_BookingItemNotAllowed_CannotCancelReschedule"), 2), Alerts);
            Assert.IsType<BookingDetailView>(TopPage);
            Assert.Equal((int)SystemBookingStatus.Upcoming, StatusOf(TennisBooking));
        });

        /// <summary>
        /// An event's booking is cancelled by leaving the event: the attendance is written as not
        /// attending and the backend cancels the booking and frees the seat.
        /// </summary>
        [Fact]
        public void Cancelling_an_event_booking_leaves_the_event() => Run(async () =>
        {
            await StartSignedInAsync();
            // Marks consumer 1 as attending event 1 so there is an attendance to turn off. The
            // yoga booking is tied to that event, as the IsEventBooking assertion shows.
            OnServer(() => Server.State.Attend(Server.State.ById("Event", 1), 1, true, 1));
            var detail = await OpenBookingAsync(YogaBooking);
            Assert.True(detail.IsEventBooking);

            detail.CommandCancelBooking.Execute(null);
            WaitFor(() => !(TopPage is BookingDetailView));

            Assert.Equal(Translator.Translate("MSG_BookingHasBeenCancelled"), Alerts.Last());
            Assert.Equal((int)SystemBookingStatus.Cancelled, StatusOf(YogaBooking));
            // Single throws if the attendance row is missing or duplicated, so this also checks
            // that cancelling leaves exactly one row.
            Assert.False(Server.State.Table("EventAttendance").Single(a => a.Int("ConsumerID") == 1 && a.Int("EventID") == 1).Is("IsAttending"));
            // Ten seats once the seat held by this booking is freed.
            Assert.Equal(10, Server.State.ById("Event", 1).Int("AvailableSeats"));
        });

        /// <summary>
        /// A review without stars gives the code's toast and sends nothing; with four stars it is
        /// stored on the completed booking.
        /// </summary>
        [Fact]
        public void A_review_needs_a_rating_and_is_stored_on_the_completed_booking() => Run(async () =>
        {
            await StartSignedInAsync();
            var detail = await OpenBookingAsync(CompletedBooking);

            // No rating is set yet, so the view model stops with a toast before any call to the
            // backend.
            detail.CommandSubmitReview.Execute(null);
            WaitFor(() => Toasts.Count == 1);
            Assert.Equal(Translator.Translate("MSG_RatingMissing"), Toasts[0]);
            // Null on the backend shows nothing was sent.
            Assert.Null(Server.State.ByGuid("Booking", CompletedBooking).Int("ConsumerRating"));

            // The rating and text are set on the booking model that the review command submits.
            detail.Booking.ConsumerRating = 4;
            detail.Booking.ConsumerFeedback = "Great court.";
            detail.CommandSubmitReview.Execute(null);
            WaitFor(() => !(TopPage is BookingDetailView));

            Assert.Equal(new[] { Translator.Translate("MSG_BookingRatingSubmitted") }, Alerts);
            var stored = Server.State.ByGuid("Booking", CompletedBooking);
            Assert.Equal((4, "Great court."), (stored.Int("ConsumerRating"), stored.Str("ConsumerFeedback")));
        });

        #endregion

        #region Job 11: payment

        /// <summary>
        /// Job 11: a night awaiting payment is paid from its detail page by mobile money: the
        /// request is made with the typed number and its QR code, stays unpaid on a status check
        /// until the gateway settles it, then the app says so and the booking is paid.
        /// </summary>
        [Fact]
        public void Job11_A_booking_awaiting_payment_is_paid_by_mobile_money() => Run(async () =>
        {
            // Item 2, starting at 14:00 five days from today and running 21 hours, so it ends at
            // 11:00 the next day, with 85 due up front.
            var night = AddBooking(2, DateTimeOffset.Now.Date.AddDays(5).AddHours(14), TimeSpan.FromHours(21), SystemBookingStatus.AwaitingPayment, 85m);
            var guid = night.Guid("GUID").Value;
            await StartSignedInAsync();
            // Answers the mobile-number prompt. Unsubscribing in the finally block keeps this
            // answer from reaching later tests' prompts.
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, prompt) => prompt.SetResult("+23057000009"));
            try
            {
                var detail = await OpenBookingAsync(guid);
                detail.CommandPay.Execute(null);
                // Pay navigates to the payment page, whose methods load only after that. The wait
                // also checks the page's type before casting its binding context.
                WaitFor(() => TopPage is BookingPaymentView && ((BookingPaymentViewModel)TopPage.BindingContext).PaymentMethods != null);
                var payment = Show<BookingPaymentViewModel>(TopPage);
                Assert.Equal(new[] { "Card (online)", "Mobile money" }, payment.PaymentMethods.Select(m => m.Description));

                // Index 1 is mobile money, in the order asserted just above. It prompts for the
                // number, then asks the backend for a payment request.
                payment.CommandPaymentMethodTapped.Execute(payment.PaymentMethods[1]);
                WaitFor(() => payment.PaymentRequest != null && !payment.IsBusy);
                // The request's reference is the booking number, and the amount is the 85 due.
                Assert.Equal(("BK" + night.Id().ToString("000000"), 85m, false), (payment.PaymentRequest.Reference, payment.PaymentRequest.Amount, payment.PaymentRequest.IsPaid));
                Assert.StartsWith("GARTEVIKPAY;" + payment.PaymentRequest.GUID, payment.PaymentRequest.QrCode);
                Assert.Equal("+23057000009", Server.State.ByGuid("PaymentRequest", payment.PaymentRequest.GUID).Str("PaymentMobileNumber"));

                // The gateway has not settled the request yet, so the check only refreshes it and
                // raises no alert.
                payment.CommandCheckPaymentStatus.Execute(null);
                WaitFor(() => !payment.IsCheckingPaymentStatus);
                Assert.Empty(Alerts);

                // Settled as paid. The next status check sees the payment, alerts and leaves the
                // page.
                Server.State.SettlePaymentRequest(payment.PaymentRequest.GUID, true);
                payment.CommandCheckPaymentStatus.Execute(null);
                WaitFor(() => !(TopPage is BookingPaymentView));

                Assert.Equal(new[] { Translator.Translate("MSG_Booking_Paid") }, Alerts);
                var paid = Server.State.ByGuid("Booking", guid);
                // Once paid, the booking has nothing due and moves from AwaitingPayment to
                // Upcoming.
                Assert.Equal((true, 0m, (int)SystemBookingStatus.Upcoming), (paid.Is("IsPaid"), paid.Dec("AmountDue").Value, paid.Int("SystemBookingStatusID").Value));
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            }
        });

        /// <summary>
        /// The open request is reused on a second visit (no second request, the same gateway
        /// page); once the gateway cancels it the app says so and the next tap makes a new one.
        /// </summary>
        [Fact]
        public void An_open_payment_request_is_reused_and_a_cancelled_one_replaced() => Run(async () =>
        {
            // Day 6, so this booking does not share a date with the other tests' nights.
            var night = AddBooking(2, DateTimeOffset.Now.Date.AddDays(6).AddHours(14), TimeSpan.FromHours(21), SystemBookingStatus.AwaitingPayment, 85m);
            var guid = night.Guid("GUID").Value;
            await StartSignedInAsync();
            var booking = await Resolve<IBookingService>().GetRecord(guid);
            // A live view of the backend table. The wait below reads its count again on each
            // check.
            var requests = Server.State.Table("PaymentRequest");

            async Task<BookingPaymentViewModel> PayByCardAsync()
            {
                // NavigateToPayment is set on both visits. The card tap then reaches the gateway
                // request exactly as in the app.
                await Navigation.NavigateToAsync<BookingPaymentViewModel>(new BookingPaymentViewModelParameter { Booking = booking, NavigateToPayment = true });
                var payment = Show<BookingPaymentViewModel>(TopPage);
                // Index 0 is the online card method.
                payment.CommandPaymentMethodTapped.Execute(payment.PaymentMethods[0]);
                WaitFor(() => payment.PaymentRequest != null && !payment.IsBusy);
                return payment;
            }

            var first = await PayByCardAsync();
            first.CommandCancel.Execute(null);
            WaitFor(() => !(TopPage is BookingPaymentView));
            // The first payment page left the stack, so it is made to disappear here as a renderer
            // would, which stops its status polling before the second visit.
            Shown.Last().SendDisappearing();
            var second = await PayByCardAsync();

            // The second visit finds the open request on the backend instead of creating another,
            // so both pages hold the same GUID and the table has one row.
            Assert.Equal(first.PaymentRequest.GUID, second.PaymentRequest.GUID);
            Assert.Single(requests);
            Assert.EndsWith("/payment-gateway/" + first.PaymentRequest.GUID, second.PaymentRequest.Interface_PaymentRequestUrl);

            // Settled as not paid, which cancels the request on the gateway side.
            Server.State.SettlePaymentRequest(second.PaymentRequest.GUID, false);
            second.CommandCheckPaymentStatus.Execute(null);
            WaitFor(() => Alerts.Count == 1);
            Assert.Equal(Translator.Translate("MSG_Booking_PaymentCancelled"), Alerts[0]);

            second.CommandPaymentMethodTapped.Execute(second.PaymentMethods[0]);
            // A cancelled request is not reused, so the tap adds a second row. Here requests[1] is
            // that new request.
            WaitFor(() => requests.Count == 2 && !second.IsBusy);
            Assert.Equal(requests[1].Guid("GUID"), second.PaymentRequest.GUID);
            Assert.False(second.PaymentRequest.IsCancelled);
        });

        /// <summary>
        /// Mobile money with the number prompt dismissed requests nothing; a booking with nothing
        /// left to pay gets the code's error message.
        /// </summary>
        [Fact]
        public void No_payment_is_requested_without_a_mobile_number_or_when_nothing_is_due() => Run(async () =>
        {
            // Day 7, again apart from the other tests' nights.
            var night = AddBooking(2, DateTimeOffset.Now.Date.AddDays(7).AddHours(14), TimeSpan.FromHours(21), SystemBookingStatus.AwaitingPayment, 85m);
            await StartSignedInAsync();
            // A null result is the same as dismissing the prompt.
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, prompt) => prompt.SetResult(null));
            try
            {
                var booking = await Resolve<IBookingService>().GetRecord(night.Guid("GUID").Value);
                await Navigation.NavigateToAsync<BookingPaymentViewModel>(new BookingPaymentViewModelParameter { Booking = booking });
                var payment = Show<BookingPaymentViewModel>(TopPage);

                // Without a number the tap returns with nothing requested, so the only sign of
                // finishing is IsBusy going false.
                payment.CommandPaymentMethodTapped.Execute(payment.PaymentMethods[1]);
                WaitFor(() => !payment.IsBusy);
                Assert.Null(payment.PaymentRequest);
                Assert.Empty(Server.State.Table("PaymentRequest"));

                // The booking is made fully paid on the backend while the page still holds the old
                // model with 85 due.
                OnServer(() => night.Set("AmountDue", 0m).Set("IsPaid", true));
                payment.CommandPaymentMethodTapped.Execute(payment.PaymentMethods[0]);
                // The backend refuses the request for a booking with nothing due, and the view
                // model turns that into its general error alert.
                WaitFor(() => Alerts.Count == 1);
                Assert.Equal(Translator.Translate("MSG_ErrorOccured"), Alerts[0]);
                Assert.Null(payment.PaymentRequest);
                Assert.Empty(Server.State.Table("PaymentRequest"));
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            }
        });

        #endregion

        #region Job 12: my bookings

        private static QueryBookingViewModel OpenBookingHistory()
        {
            // Switches the shell to the booking history tab by its name.
            Navigation.SetCurrentShellItem("PAGE_BookingHistory");
            // The shell item's current section and content give the tab's page. GetOrCreateContent
            // builds the page if the tab has not been shown yet.
            var page = ((IShellContentController)Shell.Current.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
            var list = Show<QueryBookingViewModel>(page);
            // The ?. makes a list with no categories yet count as not ready, so the wait lasts
            // until both the bookings and the level-1 categories have loaded.
            WaitFor(() => !list.IsLoadingBooking && list.Categories_Level1?.Count > 0);
            return list;
        }

        /// <summary>
        /// Each group becomes its name followed by its booking numbers, for example { "Upcoming",
        /// "BK000004", "BK000001" }, so whole groups can be compared in one assertion.
        /// </summary>
        private static IEnumerable<string[]> Groups(QueryBookingViewModel list) =>
            list.BookingsSource.Select(g => new[] { g.GroupName }.Concat(g.Select(b => b.TransactionNo)).ToArray());

        private static void Tap(QueryBookingViewModel list, Category category)
        {
            // Each tap reloads the bookings, so the wait keeps assertions off a half-loaded list.
            list.CommandCategorySelected.Execute(category);
            WaitFor(() => !list.IsLoadingBooking);
        }

        /// <summary>
        /// Job 12: the booking history tab lists alice's upcoming bookings soonest first and her
        /// past ones; Sports then Wellness narrow it to the yoga class, which opens.
        /// </summary>
        [Fact]
        public void Job12_My_bookings_are_grouped_narrowed_by_category_and_opened() => Run(async () =>
        {
            await StartSignedInAsync();
            var list = OpenBookingHistory();
            string upcoming = Translator.Translate("BookingStatus_Upcoming"), history = Translator.Translate("LBL_History");
            // The yoga booking BK000004 starts sooner than the tennis booking BK000001, so it
            // comes first. The completed BK000002 is the only past booking.
            Assert.Equal(new[] { new[] { upcoming, "BK000004", "BK000001" }, new[] { history, "BK000002" } }, Groups(list));

            // Choosing a level-1 category fills the level-2 list with its subcategories.
            Tap(list, list.Categories_Level1.Single(c => c.Name == "Sports"));
            Assert.Equal(new[] { "Racket sports", "Wellness" }, list.Categories_Level2.Select(c => c.Name));
            Tap(list, list.Categories_Level2.Single(c => c.Name == "Wellness"));
            // The history group stays in the list with no bookings rather than being dropped.
            Assert.Equal(new[] { new[] { upcoming, "BK000004" }, new[] { history } }, Groups(list));

            // The first booking of the first group is the yoga booking, the only one left.
            list.CommandBookingSelected.Execute(list.BookingsSource[0][0]);
            // The pattern match waits for a detail page and its loaded booking in one check.
            WaitFor(() => (TopPage as BookingDetailView)?.BindingContext is BookingDetailViewModel detail && detail.Booking != null);
            Assert.Equal("Sunrise yoga class", ((BookingDetailViewModel)TopPage.BindingContext).Booking.BookingItem_Name);
        });

        /// <summary>
        /// A second tap clears a category: level 2 falls back to its level-1 filter, level 1 to
        /// every booking; a level-1 category with none of alice's bookings empties both groups.
        /// </summary>
        [Fact]
        public void Tapping_a_selected_category_again_clears_that_filter() => Run(async () =>
        {
            await StartSignedInAsync();
            var list = OpenBookingHistory();
            var sports = list.Categories_Level1.Single(c => c.Name == "Sports");
            Tap(list, sports);
            var racket = list.Categories_Level2.Single(c => c.Name == "Racket sports");
            Tap(list, racket);
            // Racket sports keeps only the tennis bookings, upcoming and past.
            Assert.Equal(new[] { "BK000001", "BK000002" }, list.BookingsSource.SelectMany(g => g).Select(b => b.TransactionNo));

            // Tapping racket again goes back to the Sports filter alone. All three seeded bookings
            // fall under Sports, so three are listed.
            Tap(list, racket);
            Assert.Equal(3, list.BookingsSource.Sum(g => g.Count));
            Tap(list, sports);
            // Clearing level 1 also empties the level-2 list, and no filter is left.
            Assert.Empty(list.Categories_Level2);
            Assert.Equal(3, list.BookingsSource.Sum(g => g.Count));

            // No booking of consumer 1 falls under Stays.
            Tap(list, list.Categories_Level1.Single(c => c.Name == "Stays"));
            Assert.All(list.BookingsSource, g => Assert.Empty(g));
        });

        /// <summary>
        /// The history comes 20 at a time, newest first: a full page keeps asking for more, the
        /// short second page ends it.
        /// </summary>
        [Fact]
        public void The_history_is_paged_by_twenty_until_a_short_page() => Run(async () =>
        {
            // Twenty-one completed bookings on days -11 to -31 at 09:00. With the seeded BK000002
            // that makes 22 past bookings, one more than a page of 20 plus one.
            var past = Enumerable.Range(1, 21).Select(d => AddBooking(1, DateTimeOffset.Now.Date.AddDays(-10 - d).AddHours(9), TimeSpan.FromHours(1), SystemBookingStatus.Completed)).ToList();
            await StartSignedInAsync();
            var list = OpenBookingHistory();
            // The history group is last, after the upcoming group.
            var history = list.BookingsSource.Last();
            Assert.Equal(20, history.Count);
            // A full first page keeps the default threshold, so scrolling asks for more.
            Assert.Equal(QueryBookingViewModel.DefaultRemainingItemsThreshold, list.RemainingItemsThreshold);

            // Loads the next page straight away, as the list would when scrolled near its end.
            list.CommandLoadData.Execute(null);
            WaitFor(() => history.Count == 22 && !list.IsLoadingBooking);

            // The second page held only 2, fewer than 20, so the threshold is set to -1 and no
            // more loads are asked for.
            Assert.Equal(-1, list.RemainingItemsThreshold);
            // Newest first: BK000002 is newer than every added booking, and the added ones follow
            // from day -11 backwards, in the order they were inserted.
            Assert.Equal(new[] { "BK000002" }.Concat(past.Select(b => b.Str("TransactionNo"))), history.Select(b => b.TransactionNo));
        });

        #endregion

        #region Job 17: accounting

        private static async Task<QueryAccountingTransactionViewModel> OpenAccountingAsync()
        {
            await Navigation.NavigateToAsync<QueryAccountingTransactionViewModel>();
            var accounting = Show<QueryAccountingTransactionViewModel>(TopPage);
            // A non-zero balance is the sign that loading has finished. The seeded balance is 50.
            // With a zero balance this wait would never be met.
            WaitFor(() => !accounting.IsLoadingAccounting && accounting.Balance != 0);
            return accounting;
        }

        private static void Tap(QueryAccountingTransactionViewModel accounting, AccountingDateRange range)
        {
            // Picking a range reloads the transactions, so the caller waits for that load to end.
            accounting.CommandAccountingDateRangeTapped.Execute(range);
            WaitFor(() => !accounting.IsLoadingAccounting);
        }

        /// <summary>alice's transactions (billing profile 1) created in [from, to), newest first.</summary>
        private List<string> TransactionsBetween(DateTime from, DateTime to) => Server.State.Table("AccountingTransaction")
            .Where(t => t.Int("BillingProfileID") == 1 && t.Date("CreatedDate").Value.Date >= from && t.Date("CreatedDate").Value.Date < to)
            .OrderByDescending(t => t.Date("CreatedDate")).Select(t => t.Str("TransactionNo")).ToList();

        /// <summary>
        /// Job 17: the balance and this month's transactions, then last month's, then a custom
        /// range of the last six days, each with its debit, credit and net.
        /// </summary>
        [Fact]
        public void Job17_Transactions_of_this_month_last_month_and_a_custom_range_with_their_totals() => Run(async () =>
        {
            await StartSignedInAsync();
            var accounting = await OpenAccountingAsync();
            // First day of the current month, used as the boundary of both month ranges.
            var thisMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            Assert.Equal(50m, accounting.Balance);
            // The expected list comes from the backend rows through the same date rule, so the
            // test holds whatever day it runs on.
            Assert.Equal(TransactionsBetween(thisMonth, thisMonth.AddMonths(1)), accounting.AccountingTransactions.Select(t => t.TransactionNo));

            Tap(accounting, AccountingDateRange.LastMonth);
            Assert.Equal(TransactionsBetween(thisMonth.AddMonths(-1), thisMonth), accounting.AccountingTransactions.Select(t => t.TransactionNo));

            // Custom keeps the current dates until they are set. The search only uses them once
            // applied.
            Tap(accounting, AccountingDateRange.Custom);
            // The end is set before the start. Setting a start after the current end would pull
            // the end along.
            accounting.DateTo = DateTime.Today.AddDays(-1);
            accounting.DateFrom = DateTime.Today.AddDays(-6);
            // Each date change starts a load of its own, which must finish before the search is
            // applied.
            WaitFor(() => !accounting.IsLoadingAccounting);
            accounting.CommandApplySearch.Execute(null);
            WaitFor(() => !accounting.IsLoadingAccounting);

            Assert.Equal(new[] { "AT000001", "AT000002" }, accounting.AccountingTransactions.Select(t => t.TransactionNo));
            // Net is debit plus credit: -20 + 50 = 30.
            Assert.Equal((-20m, 50m, 30m), (accounting.TotalDebit, accounting.TotalCredit, accounting.NetPeriod));
        });

        /// <summary>
        /// A start after the end pulls the end along (its whole day counts); the search text
        /// matches number, name or description within the range.
        /// </summary>
        [Fact]
        public void A_custom_range_keeps_its_start_before_its_end_and_the_search_narrows_it() => Run(async () =>
        {
            await StartSignedInAsync();
            var accounting = await OpenAccountingAsync();
            Tap(accounting, AccountingDateRange.Custom);

            // The end goes 40 days back first, so the start set next is after it.
            accounting.DateTo = DateTime.Today.AddDays(-40);
            accounting.DateFrom = DateTime.Today.AddDays(-2);
            // The start of two days ago is later than the end, so the end is moved up to two days
            // ago too.
            Assert.Equal(DateTime.Today.AddDays(-2), accounting.DateTo);
            accounting.CommandApplySearch.Execute(null);
            WaitFor(() => !accounting.IsLoadingAccounting);
            // Only AT000001 falls on that single day.
            Assert.Equal(new[] { "AT000001" }, accounting.AccountingTransactions.Select(t => t.TransactionNo));

            // Moving the start 45 days back leaves the end at two days ago and widens the range
            // again.
            accounting.DateFrom = DateTime.Today.AddDays(-45);
            WaitFor(() => !accounting.IsLoadingAccounting);
            // The text only takes effect when the search is applied, and then within the current
            // range.
            accounting.SearchText = "booking";
            accounting.CommandApplySearch.Execute(null);
            WaitFor(() => !accounting.IsLoadingAccounting);
            // AT000002 is in the range but does not match "booking" by number, name or
            // description.
            Assert.Equal(new[] { "AT000001", "AT000003" }, accounting.AccountingTransactions.Select(t => t.TransactionNo));
        });

        #endregion
    }
}
