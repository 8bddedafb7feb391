using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Gartevik.Tests.Api;
using Gartevik.Tests.Views;
using GartevikApi;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Jobs
{
    /// <summary>
    /// Jobs 5 to 9 (home, browse, outlet, booking item, new booking) signed in as alice@example.com
    /// on the app's shell, through its pages, view models and NavigationService, each test on a
    /// fresh backend replacement; then the slot, night, participant and validation rules they rest on.
    /// </summary>
    [Collection(HeadlessPlatformCollection.Name)]
    public class BrowseAndBookJobTests : ApiTestBase, IDisposable
    {
        private readonly ApiServerFixture _fixture;

        public BrowseAndBookJobTests() : this(new ApiServerFixture())
        {
        }

        private BrowseAndBookJobTests(ApiServerFixture fixture) : base(fixture)
        {
            _fixture = fixture;
            ViewModelLocator.CleanupAll();
            DependencyService.Register<IStatusBarStyleManager, PagesTests.TestStatusBarStyleManager>();
        }

        /// <summary>The pages left open disappear, as they do when the app closes.</summary>
        public new void Dispose()
        {
            Run(() =>
            {
                foreach (var page in Shell.Current?.Navigation.NavigationStack.Where(p => p != null).ToList() ?? new List<Page>())
                {
                    page.SendDisappearing();
                }
            });
            base.Dispose();
            _fixture.Dispose();
        }

        #region Helpers

        private static INavigationService Navigation => Resolve<INavigationService>();

        private static Page TopPage => Shell.Current.Navigation.NavigationStack.Last() ?? Shell.Current.CurrentPage;

        /// <summary>A tap: the command runs on the main thread, as a touch does.</summary>
        private static void Tap(ICommand command, object parameter = null) => Run(() => command.Execute(parameter));

        /// <summary>The renderer's part: the page joins the platform and appears.</summary>
        private static T Show<T>(Page page) where T : class
        {
            Run(() =>
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            });
            return (T)page.BindingContext;
        }

        /// <summary>Opens the page of view model T as the app does, and shows it.</summary>
        private static T Open<T>(object parameter = null) where T : ViewModelBase
        {
            Run(() => Navigation.NavigateToAsync<T>(parameter));
            WaitFor(() => TopPage.BindingContext is T);
            return Show<T>(TopPage);
        }

        /// <summary>Waits for page TPage on top and shows it.</summary>
        private static T Screen<TPage, T>() where TPage : Page where T : class
        {
            WaitFor(() => TopPage is TPage);
            return Show<T>(TopPage);
        }

        private static IEnumerable<Element> Tree(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        /// <summary>Signs in and opens the shell on Home, its page made as the shell renderer makes it.</summary>
        private static async Task<HomeViewModel> OpenHomeAsync()
        {
            await SignInAsync("alice@example.com", "1234");
            Run(() => Navigation.InitializeAsync());
            var home = Show<HomeViewModel>((Page)((IShellContentController)Shell.Current.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent());
            WaitFor(() => !home.IsBusy && home.Outlets?.Count > 0 && home.UpcomingBookings != null);
            return home;
        }

        /// <summary>The app's outlet service, whose answers for one category (or all outlets) wait until the test lets them go.</summary>
        private class HeldOutletService : TenantOutletService, ITenantOutletService
        {
            public int? HeldCategoryID;
            public TaskCompletionSource<bool> Released = new TaskCompletionSource<bool>();

            public HeldOutletService(IRequestProvider requestProvider) : base(requestProvider)
            {
            }

            public new async Task<List<TenantOutlet>> GetAsync(int? categoryID = null, string search = null, bool favoritesOnly = false, int? per_page = null, int? page = null, string sort_by = "", ApiSortOrder? sort_order = null)
            {
                var outlets = await base.GetAsync(categoryID, search, favoritesOnly, per_page, page, sort_by, sort_order);
                if (categoryID == HeldCategoryID && !favoritesOnly)
                {
                    await Released.Task;
                }
                return outlets;
            }
        }

        /// <summary>Opens an outlet from Home's list and waits for its services.</summary>
        private static TenantOutletViewModel OpenOutlet(HomeViewModel home, string name)
        {
            Tap(home.CommandOutletSelected, home.Outlets.Single(o => o.Name == name));
            var outlet = Screen<TenantOutletView, TenantOutletViewModel>();
            WaitFor(() => outlet.Outlet?.BookingItems != null && !outlet.IsBusy);
            return outlet;
        }

        /// <summary>Three days ahead, or five when that is a Sunday (the club is closed; day four has its time off); a calendar day, with no time zone.</summary>
        private static DateTime OpenDay => new DateTime(DateTime.Today.AddDays(DateTime.Today.AddDays(3).DayOfWeek == DayOfWeek.Sunday ? 5 : 3).Ticks);

        /// <summary>The new booking page's view model for an item, not on screen.</summary>
        private static NewBookingViewModel NewBookingFor(BookingItem item, int utcOffsetInMinutes = 0)
        {
            var viewModel = Resolve<NewBookingViewModel>();
            viewModel.Outlet = new TenantOutlet { ID = 1, UtcOffsetInMinutes = utcOffsetInMinutes };
            viewModel.BookingItem = item;
            return viewModel;
        }

        private static BookingSlot Slot(NewBookingViewModel viewModel, int hour, int minute = 0) =>
            viewModel.BookingSlots.Single(s => s.StartTime == new TimeSpan(hour, minute, 0));

        private static string[] Selected(NewBookingViewModel viewModel) =>
            viewModel.BookingSlots.Where(s => s.IsSelected).Select(s => s.StartTime.Value.ToString("hh\\:mm")).ToArray();

        /// <summary>The price as the page shows it, to the cent.</summary>
        private static decimal Price(NewBookingViewModel viewModel) => Math.Round(viewModel.Booking.Price.Value, 2);

        /// <summary>A day of the month calendar (its dates carry no time zone).</summary>
        private static CustomCalendarButton Day(DateTime date) =>
            new CustomCalendarButton(date, Color.Default, Color.Default, Color.Default, Color.Default, Color.Default, Color.Default);

        /// <summary>The booking form for an item of the backend on the given dates, as the new booking page opens it.</summary>
        private static async Task<NewBookingPopupViewModel> OpenFormAsync(int itemID, DateTimeOffset start, DateTimeOffset end)
        {
            var generic = Resolve<IGenericService>();
            var item = await generic.GetItemLiveAsync<BookingItem>(itemID);
            var outlet = await generic.GetItemLiveAsync<TenantOutlet>(item.TenantOutletID);
            var booking = new Booking { ConsumerID = Settings.ConsumerID, ContactName = Settings.Name };
            booking.SetBookingItem(item, outlet.UtcOffset);
            booking.StartAt = start;
            booking.EndAt = end;
            return Open<NewBookingPopupViewModel>(new NewBookingPopupViewModelParameter { Booking = booking, BookingItem = item });
        }

        private int BookingCount => Server.State.Rows("Booking").Count;

        #endregion

        #region Jobs

        /// <summary>
        /// Job 5: Home greets Alice and lists her upcoming bookings, favourite, community and
        /// categories; the text search narrows the outlets, and a pull to refresh shows a booking
        /// stored since.
        /// </summary>
        [Fact]
        public void Job05_Home_lists_bookings_favourites_communities_and_outlets_and_refreshes() => Run(async () =>
        {
            var home = await OpenHomeAsync();
            WaitFor(() => home.Communities != null && home.Outlets_Favorites != null);

            Assert.Contains("Hello, Alice", Tree(Shell.Current.CurrentPage).OfType<Label>().Select(l => l.FormattedText?.ToString()));

            Assert.Equal(new[] { "BK000004", "BK000001" }, home.UpcomingBookings.Select(b => b.TransactionNo));
            Assert.Equal(new[] { "Lagoon Guest House" }, home.Outlets_Favorites.Select(o => o.Name));
            Assert.Equal(new[] { "Harbour runners" }, home.Communities.Select(c => c.Name));
            Assert.Equal(new[] { "Sports", "Stays", "Workspaces" }, home.Categories_Level1.Select(c => c.Name));

            home.SearchText = "Lagoon";
            Tap(home.CommandApplySearch);
            WaitFor(() => home.Outlets.Count == 1);
            Assert.Equal("Lagoon Guest House", home.Outlets[0].Name);

            var start = new DateTimeOffset(OpenDay.AddHours(9), TimeSpan.Zero);
            Server.State.Insert("Booking", Json.Obj().Set("BookingItemID", 1).Set("TenantOutletID", 1).Set("TenantID", 1).Set("ConsumerID", 1)
                .Set("TransactionNo", "BK000099").Set("StartAt", start).Set("EndAt", start.AddHours(1)).Set("SystemBookingStatusID", 1), 1);
            Tap(home.CommandForceRefreshData);

            WaitFor(() => home.UpcomingBookings.Count == 3);
            Assert.Equal("BK000099", home.UpcomingBookings.Last().TransactionNo);
            Assert.False(home.IsRefreshing);
        });

        /// <summary>
        /// Job 6: the browse page lists categories, outlets and the favourite; a category and a text
        /// narrow the outlets, the search lists the category's services and one opens for booking.
        /// </summary>
        [Fact]
        public void Job06_Browse_narrows_outlets_and_services_by_category_and_text() => Run(async () =>
        {
            await OpenHomeAsync();
            var browse = Open<BrowseViewModel>();
            WaitFor(() => browse.Categories_Level1?.Count == 3 && browse.Outlets?.Count == 3 && browse.Outlets_Favorites?.Count == 1 && !browse.IsLoadingSearch);
            // Browse asks for the outlets twice on appearing; both answers are in before a category is chosen.
            Settle();

            Tap(browse.CommandCategorySelected, browse.Categories_Level1.Single(c => c.Name == "Sports"));
            WaitFor(() => !browse.IsLoadingSearch && browse.Outlets.Count == 2);
            Assert.Equal(new[] { "Racket sports", "Wellness" }, browse.Categories_Level2.Select(c => c.Name));
            browse.SearchText = "old town";
            Tap(browse.CommandApplySearch);
            WaitFor(() => !browse.IsLoadingSearch && browse.Outlets.Count == 1);
            Assert.Equal("Old Town Courts & Rooms", browse.Outlets[0].Name);

            Tap(browse.CommandCategorySelected, browse.Categories_Level2.Single(c => c.Name == "Wellness"));
            Tap(browse.CommandSearch);
            WaitFor(() => !browse.IsLoadingSearch && browse.BookingItems.Count == 1);
            Tap(browse.CommandBookingItemSelected, browse.BookingItems[0]);

            var booking = Screen<NewBookingView, NewBookingViewModel>();
            WaitFor(() => booking.BookingItem != null && booking.Events != null);
            Assert.Equal(("Sunrise yoga class", "Harbour Sports Club"), (booking.BookingItem.Name, booking.Outlet.Name));
        });

        /// <summary>
        /// Jobs 5 and 6: a category's outlets stay when the outlets asked for before it answer
        /// later (on Home the first of two categories tapped, on Browse those asked for on appearing).
        /// </summary>
        [Fact]
        public void The_outlets_stay_those_of_the_latest_choice_when_an_earlier_load_answers_later() => Run(async () =>
        {
            var home = await OpenHomeAsync();
            ViewModelLocator.RegisterSingleton<ITenantOutletService, HeldOutletService>();
            var held = (HeldOutletService)Resolve<ITenantOutletService>();
            try
            {
                held.HeldCategoryID = home.Categories_Level1.Single(c => c.Name == "Sports").ID;
                Tap(home.CommandCategorySelected, home.Categories_Level1.Single(c => c.Name == "Sports"));
                Tap(home.CommandCategorySelected, home.Categories_Level1.Single(c => c.Name == "Stays"));
                WaitFor(() => home.Outlets.Count == 1);
                held.Released.SetResult(true);
                Settle();
                Assert.Equal("Lagoon Guest House", home.Outlets.Single().Name);

                (held.HeldCategoryID, held.Released) = (null, new TaskCompletionSource<bool>());
                var browse = Open<BrowseViewModel>();
                WaitFor(() => browse.Categories_Level1?.Count == 3);
                Tap(browse.CommandCategorySelected, browse.Categories_Level1.Single(c => c.Name == "Sports"));
                WaitFor(() => browse.Outlets.Count == 2);
                held.Released.SetResult(true);
                Settle();
                Assert.Equal(2, browse.Outlets.Count);
            }
            finally
            {
                ViewModelLocator.RegisterSingleton<ITenantOutletService, TenantOutletService>();
            }
        });

        /// <summary>
        /// Job 7: the outlet page shows the club and its active services; the favourite is added
        /// and removed, on screen and on the backend.
        /// </summary>
        [Fact]
        public void Job07_Outlet_shows_its_services_and_is_added_to_and_removed_from_favourites() => Run(async () =>
        {
            var outlet = OpenOutlet(await OpenHomeAsync(), "Harbour Sports Club");
            bool IsStoredFavourite() => Server.State.Rows("ConsumerFavoriteTenantOutlet").Any(f => f.Int("TenantOutletID") == 1 && f.Int("ConsumerID") == 1 && !f.Is("IsDeleted"));

            Assert.Equal(("Family-run club since 1987.", "+23052000100"), (outlet.Outlet.Bio_EN, outlet.Outlet.ContactPhone));
            Assert.Equal(new[] { "Tennis court 1", "Sunrise yoga class" }, outlet.Outlet.BookingItems.Select(i => i.Name));
            Assert.False(outlet.Outlet.IsFavorite);

            Tap(outlet.CommandAddRemoveFavorites);
            WaitFor(() => outlet.Outlet.IsFavorite);
            Assert.True(IsStoredFavourite());

            Tap(outlet.CommandAddRemoveFavorites);
            WaitFor(() => !outlet.Outlet.IsFavorite);
            Assert.False(IsStoredFavourite());
        });

        /// <summary>
        /// Job 8: the booking item page shows the room and "book now" opens its new booking page
        /// with the outlet's clock and its nights from the backend.
        /// </summary>
        [Fact]
        public void Job08_Booking_item_book_now_opens_the_new_booking_page_of_the_item() => Run(async () =>
        {
            await OpenHomeAsync();
            var room = await Resolve<IGenericService>().GetItemLiveAsync<BookingItem>(2);
            var item = Open<BookingItemViewModel>(room);
            Assert.Equal("Sea-view room", item.BookingItem.Name);

            Tap(item.CommandBookNow);

            var booking = Screen<NewBookingView, NewBookingViewModel>();
            WaitFor(() => booking.BookingSlots.Count > 0);
            Assert.Equal(("Sea-view room", "Lagoon Guest House", TimeSpan.FromHours(4)), (booking.BookingItem.Name, booking.Outlet.Name, booking.Booking.UtcOffset));
            Assert.Equal(CalendarView.Month, booking.CalendarType);
        });

        /// <summary>
        /// Job 9: from the outlet, Tennis court 1 on an open day; "book now" with no slot does
        /// nothing; the slots show their times, two hours are chosen and priced, a racket added on
        /// the form, and the saved booking is stored, listed under Home's upcoming bookings and
        /// opened with its racket.
        /// </summary>
        [Fact]
        public void Job09_A_two_hour_court_booking_with_a_racket_is_stored_and_shows_on_home() => Run(async () =>
        {
            var home = await OpenHomeAsync();
            var outlet = OpenOutlet(home, "Harbour Sports Club");
            Tap(outlet.CommandBookingItemSelected, outlet.Outlet.BookingItems.Single(i => i.Name == "Tennis court 1"));
            var booking = Screen<NewBookingView, NewBookingViewModel>();
            var page = TopPage;
            WaitFor(() => booking.SelectedDate == DateTime.Today && !booking.IsLoadingBookingSlots);
            Forms.PumpMainThreadUntil(() => false, TimeSpan.FromMilliseconds(300));

            Run(() => Tree(page).OfType<CustomCalendarHorizontal>().Single().SelectedDate = OpenDay);
            WaitFor(() => !booking.IsLoadingBookingSlots && booking.BookingSlots.Count == 12 && booking.BookingSlots.All(s => s.Date == OpenDay));
            Tap(booking.CommandBookNow);
            Assert.Same(page, TopPage);
            Assert.Equal(Enumerable.Range(8, 12).Select(h => $"{h:00}:00"),
                Tree(page).OfType<Label>().Where(l => l.BindingContext is BookingSlot).Select(l => l.Text));

            Tap(booking.CommandHourCalendarSlotTapped, Slot(booking, 13));
            Tap(booking.CommandHourCalendarSlotTapped, Slot(booking, 14));
            Assert.True(booking.CanBook);
            Assert.Equal((OpenDay.AddHours(13), OpenDay.AddHours(15), 40m), (booking.Booking.StartAt.Value.DateTime, booking.Booking.EndAt.Value.DateTime, Price(booking)));

            Tap(booking.CommandBookNow);
            var form = Screen<NewBookingPopupView, NewBookingPopupViewModel>();
            WaitFor(() => !form.IsLoading && form.Booking.BookingProducts.Count == 2);
            var wallet = Tree(TopPage).OfType<Frame>().Single(f => Tree(f).OfType<Label>().Any(l => l.FormattedText?.Spans.Any(t => t.Text == Translator.Translate("MSG_Booking_WalletCreditBalance_1")) == true));
            Assert.False(wallet.IsVisible);
            Tap(form.CommandIncrementProduct, form.Booking.BookingProducts.Single(p => p.ItemName == "Racket rental"));
            Assert.Equal(50m, form.Booking.Price);
            Tap(form.CommandSaveBooking);

            WaitFor(() => Alerts.Contains(Translator.Translate("MSG_BookingCreated")));
            var stored = Server.State.ByGuid("Booking", form.Booking.GUID);
            Assert.Equal((new DateTimeOffset(OpenDay.AddHours(13), TimeSpan.Zero), 50m, 1), (stored.Date("StartAt").Value, stored.Dec("Price").Value, stored.Rows("BookingProducts").Count()));
            Tap(home.CommandForceRefreshData);
            WaitFor(() => !home.IsBusy && home.UpcomingBookings.Any(b => b.GUID == form.Booking.GUID));

            Tap(home.CommandBookingSelected, home.UpcomingBookings.Single(b => b.GUID == form.Booking.GUID));
            var detail = Screen<BookingDetailView, BookingDetailViewModel>();
            Assert.Equal(("Racket rental", 1), (detail.Booking.BookingProducts.Single().ItemName, detail.Booking.BookingProducts.Single().Quantity));
        });

        #endregion

        #region Rules

        /// <summary>
        /// Hourly slots: an unavailable slot, or one too near the end to reach the minimum, is not
        /// taken; a tap takes the minimum, the next slot extends it up to the maximum, and past the
        /// maximum or elsewhere the choice starts again; the price follows the length.
        /// </summary>
        [Fact]
        public void Hourly_slots_take_the_minimum_extend_to_the_maximum_and_start_again_past_it() => Run(() =>
        {
            var viewModel = NewBookingFor(new BookingItem
            {
                BookingDurationPatternID = 1, SystemCalendarTypeID = 1, Price = 16, StartTimeIncrement_Minutes = 30,
                MinimumBookingDuration_TotalMinutes = 60, MaximumBookingDuration_TotalMinutes = 120
            });
            viewModel.SelectedDate = OpenDay;
            viewModel.BookingSlots = new ObservableCollection<BookingSlot>(Enumerable.Range(0, 8).Select(i => new BookingSlot
            {
                BookingDurationPatternID = 1, StartTime = TimeSpan.FromMinutes(540 + 30 * i), EndTime = TimeSpan.FromMinutes(570 + 30 * i), IsAvailable = i != 6
            }));

            Tap(viewModel.CommandHourCalendarSlotTapped, Slot(viewModel, 12));
            Tap(viewModel.CommandHourCalendarSlotTapped, Slot(viewModel, 12, 30));
            Assert.Empty(Selected(viewModel));
            Assert.False(viewModel.CanBook);

            Tap(viewModel.CommandHourCalendarSlotTapped, Slot(viewModel, 9));
            Assert.Equal(new[] { "09:00", "09:30" }, Selected(viewModel));
            Assert.True(Slot(viewModel, 10).IsExtensible);
            Assert.Equal((OpenDay.AddHours(9), OpenDay.AddHours(10), 16m), (viewModel.Booking.StartAt.Value.DateTime, viewModel.Booking.EndAt.Value.DateTime, Price(viewModel)));

            Tap(viewModel.CommandHourCalendarSlotTapped, Slot(viewModel, 10));
            Tap(viewModel.CommandHourCalendarSlotTapped, Slot(viewModel, 10, 30));
            Assert.Equal(new[] { "09:00", "09:30", "10:00", "10:30" }, Selected(viewModel));
            Assert.Equal(32m, Price(viewModel));

            Tap(viewModel.CommandHourCalendarSlotTapped, Slot(viewModel, 11));
            Assert.Equal(new[] { "11:00", "11:30" }, Selected(viewModel));
            Tap(viewModel.CommandHourCalendarSlotTapped, Slot(viewModel, 9, 30));
            Assert.Equal(new[] { "09:30", "10:00" }, Selected(viewModel));
            Assert.Equal((OpenDay.AddHours(9.5), 16m), (viewModel.Booking.StartAt.Value.DateTime, Price(viewModel)));
        });

        /// <summary>
        /// Nights on the month calendar: the first tap is the arrival at the check-in time; a
        /// departure before it, past the longest stay or across a taken night starts again from the
        /// tapped day; a valid one sets the departure at the check-out time and marks the days.
        /// </summary>
        [Fact]
        public void Nights_run_from_arrival_to_a_departure_within_the_stay_and_free_nights() => Run(() =>
        {
            var viewModel = NewBookingFor(new BookingItem
            {
                BookingDurationPatternID = 6, SystemCalendarTypeID = 2, Price = 85, DefaultCheckinTime = TimeSpan.FromHours(14), DefaultCheckOutTime = TimeSpan.FromHours(11),
                MinimumBookingDuration_TotalMinutes = 1440, MaximumBookingDuration_TotalMinutes = 3 * 1440
            }, 240);
            var today = new DateTime(DateTime.Today.Ticks, DateTimeKind.Unspecified);
            viewModel.CalendarType = CalendarView.Month;
            viewModel.EventDates = new List<DateTime> { today.AddDays(12) };
            DateTime?[] Stay() => new[] { viewModel.Booking.StartAt?.ToOffset(TimeSpan.FromHours(4)).DateTime, viewModel.Booking.EndAt?.ToOffset(TimeSpan.FromHours(4)).DateTime };

            Tap(viewModel.CommandMonthCalendarButtonTapped, Day(today.AddDays(5)));
            Assert.Equal(new DateTime?[] { today.AddDays(5).AddHours(14), null }, Stay());
            Assert.False(viewModel.CanBook);

            Tap(viewModel.CommandMonthCalendarButtonTapped, Day(today.AddDays(4)));
            Tap(viewModel.CommandMonthCalendarButtonTapped, Day(today.AddDays(8)));
            Assert.Equal(new DateTime?[] { today.AddDays(8).AddHours(14), null }, Stay());
            Tap(viewModel.CommandMonthCalendarButtonTapped, Day(today.AddDays(13)));
            Assert.Equal(new DateTime?[] { today.AddDays(13).AddHours(14), null }, Stay());

            Tap(viewModel.CommandMonthCalendarButtonTapped, Day(today.AddDays(15)));
            Assert.Equal(new DateTime?[] { today.AddDays(13).AddHours(14), today.AddDays(15).AddHours(11) }, Stay());
            Assert.True(viewModel.CanBook);
            Assert.Equal(new[] { 13, 14, 15 }.Select(d => today.AddDays(d)), viewModel.SelectedDates);
        });

        /// <summary>
        /// The booking form refuses too many of a product, a participant without a name, too few
        /// participants and a participant without a price (a guest on an item for two that is not
        /// priced per participant), each with the code's message, and stores nothing.
        /// </summary>
        [Fact]
        public void The_booking_form_refuses_extra_products_unnamed_missing_or_unpriced_participants() => Run(async () =>
        {
            await OpenHomeAsync();
            var start = new DateTimeOffset(OpenDay.AddHours(10), TimeSpan.Zero);
            int before = BookingCount;
            var form = await OpenFormAsync(1, start, start.AddHours(1));
            WaitFor(() => !form.IsLoading && form.Booking.BookingProducts.Count == 2);
            var racket = form.Booking.BookingProducts.Single(p => p.ItemName == "Racket rental");

            Tap(form.CommandIncrementProduct, racket);
            Tap(form.CommandIncrementProduct, racket);
            Tap(form.CommandSaveBooking);
            Tap(form.CommandDecrementProduct, racket);
            Tap(form.CommandParticipantTapped, form.Booking.BookingParticipants[0]);
            form.SelectedBookingParticipant.ContactName = "";
            Tap(form.CommandAcceptParticipant);
            Tap(form.CommandSaveBooking);
            form.Booking.BookingParticipants.Clear();
            Tap(form.CommandSaveBooking);
            Server.State.ById("BookingItem", 4).Set("IsPricedPerParticipant", false);
            var padel = await OpenFormAsync(4, start, start.AddHours(1));
            WaitFor(() => !padel.IsLoading && padel.Booking.BookingParticipants.Count == 2);
            Tap(padel.CommandSaveBooking);

            Assert.Equal(new[]
            {
                Translator.Translate("MSG_BookingMaxProductQuantityReached").Replace("{0}", "Racket rental").Replace("{1}", "1"),
                Translator.Translate("MSG_BookingParticipantMissingInformation"),
                Translator.Translate("MSG_BookingMinimumParticipants").Replace("{0}", "1"),
                Translator.Translate("MSG_BookingParticipantMissingPrice"),
            }, Alerts);
            Assert.Equal(before, BookingCount);
        });

        /// <summary>
        /// An item for two priced per participant: the form adds a guest at the item's default
        /// price beside Alice, and the booking is stored with both.
        /// </summary>
        [Fact]
        public void A_court_for_two_gives_the_guest_the_default_price_and_is_stored() => Run(async () =>
        {
            await OpenHomeAsync();
            var start = new DateTimeOffset(OpenDay.AddHours(10), TimeSpan.Zero);
            var form = await OpenFormAsync(4, start, start.AddHours(1));
            WaitFor(() => !form.IsLoading && form.Booking.BookingParticipants.Count == 2);
            Assert.Equal(("Guest1", 8m, 16m), (form.Booking.BookingParticipants[1].ContactName, form.Booking.BookingParticipants[1].Price.Value, form.Booking.Price.Value));

            Tap(form.CommandSaveBooking);

            WaitFor(() => Alerts.Contains(Translator.Translate("MSG_BookingCreated")));
            Assert.Equal(2, Server.State.ByGuid("Booking", form.Booking.GUID).Rows("BookingParticipants").Count());
        });

        /// <summary>A stay chosen from yesterday is refused by the backend with the code's message, and the form stays open.</summary>
        [Fact]
        public void A_stay_starting_in_the_past_is_refused_with_the_codes_message() => Run(async () =>
        {
            await OpenHomeAsync();
            int before = BookingCount;
            var arrival = new DateTimeOffset(DateTime.UtcNow.Date.AddDays(-1).AddHours(10), TimeSpan.Zero).ToOffset(TimeSpan.FromHours(4));
            var form = await OpenFormAsync(2, arrival, arrival.AddHours(21));
            WaitFor(() => !form.IsLoading && form.Booking.BookingParticipants.Count == 1);

            Tap(form.CommandSaveBooking);

            WaitFor(() => Alerts.Count == 1);
            Assert.Equal(Translator.Translate("MSG_BookingInThePast"), Alerts[0]);
            Assert.Equal(before, BookingCount);
            Assert.IsType<NewBookingPopupView>(TopPage);
        });

        /// <summary>
        /// Per-participant pricing: the form starts with Alice at the item's price; with two
        /// participants sharing a divided price each pays half, and back to one the full price.
        /// </summary>
        [Fact]
        public void A_shared_session_divides_the_participant_price_and_a_single_one_pays_it_whole() => Run(async () =>
        {
            await OpenHomeAsync();
            var session = (await Resolve<IGenericService>().GetItemsLiveAsync_Search<Event>("BookingItemID:equals:3")).First();
            var form = await OpenFormAsync(3, session.StartAt, session.EndAt);
            WaitFor(() => !form.IsLoading && form.Booking.BookingParticipants.Count == 1);
            Assert.Equal((12m, 12m), (form.Booking.BookingParticipants[0].Price.Value, form.Booking.Price.Value));

            form.Booking.IsDoubleParticipantPriceDivided = true;
            Run(() => form.IsDouble = true);
            Assert.Equal(new[] { 6m, 6m }, form.Booking.BookingParticipants.Select(p => p.Price.Value));
            Assert.Equal("Guest1", form.Booking.BookingParticipants[1].ContactName);

            Run(() => form.IsSingle = true);
            Assert.Equal(new[] { 12m }, form.Booking.BookingParticipants.Select(p => p.Price.Value));
        });

        /// <summary>An outlet without a phone number, an e-mail address or a location says so with the code's message.</summary>
        [Fact]
        public void An_outlet_without_phone_email_or_location_says_so() => Run(async () =>
        {
            var outlet = OpenOutlet(await OpenHomeAsync(), "Lagoon Guest House");
            outlet.Outlet.ContactPhone = null;
            outlet.Outlet.ContactEmail = "";
            outlet.Outlet.Latitude = null;

            Tap(outlet.CommandPhone);
            Tap(outlet.CommandEmail);
            WaitFor(() => Alerts.Count == 2);
            Tap(outlet.CommandMap);
            WaitFor(() => Alerts.Count == 3);

            Assert.Equal(new[] { "MSG_OutletNoPhone", "MSG_OutletNoEmail", "MSG_OutletNoLocation" }.Select(k => Translator.Translate(k).Replace("{0}", "Lagoon Guest House")), Alerts);
        });

        /// <summary>
        /// The single-venue steps on Home: a category with several subcategories shows them, a
        /// subcategory its services; back returns step by step; a category with a single service
        /// goes to it, refused when it is not in the member's membership.
        /// </summary>
        [Fact]
        public void Single_venue_steps_go_from_category_to_subcategory_to_services_and_back() => Run(async () =>
        {
            await OpenHomeAsync();
            var generic = Resolve<IGenericService>();
            var home = Resolve<HomeViewModel>();
            home.AllCategories = await generic.GetItemsLiveAsync<Category>();
            home.Categories_Level1 = new ObservableCollection<Category>(home.AllCategories.Where(c => c.ParentID == null));
            home.PrivateApp_AllBookingItems = await generic.GetItemsLiveAsync<BookingItem>();
            home.ConsumerMembershipBookingItems = null;

            Tap(home.CommandSingleTenantCategorySelected, home.Categories_Level1.Single(c => c.Name == "Sports"));
            Assert.Equal(1, home.PrivateApp_Step);
            Assert.Equal(new[] { "Racket sports", "Wellness" }, home.Categories_Level2.Select(c => c.Name));
            Tap(home.CommandSingleTenantCategorySelected, home.Categories_Level2.Single(c => c.Name == "Racket sports"));
            Assert.Equal(2, home.PrivateApp_Step);
            Assert.Equal(new[] { "Tennis court 1", "Padel court" }, home.PrivateApp_BookingItems.Select(i => i.Name));

            Tap(home.CommandBookingModuleBack);
            Assert.Equal(1, home.PrivateApp_Step);
            Tap(home.CommandBookingModuleBack);
            Assert.Equal(0, home.PrivateApp_Step);

            Tap(home.CommandSingleTenantCategorySelected, home.Categories_Level1.Single(c => c.Name == "Stays"));
            Assert.Equal(new[] { Translator.Translate("MSG_BookingItemNotInMembership") }, Alerts);
            Assert.Equal(0, home.PrivateApp_Step);
        });

        #endregion
    }
}
