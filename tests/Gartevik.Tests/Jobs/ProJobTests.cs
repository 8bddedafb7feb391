using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views;
using Gartevik.Models;
using Gartevik.Tests.Api;
using Gartevik.Tests.Views;
using GartevikApi;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Jobs
{
    /// <summary>
    /// Jobs 21 to 27: Bruno (pro at Harbour Sports Club, outlet 1, and at the private Old Town
    /// Courts &amp; Rooms, outlet 3) in the pro shell, through its view models, pages and
    /// NavigationService, against the backend replacement.
    /// </summary>
    [Collection(HeadlessPlatformCollection.Name)]
    public class ProJobTests : ApiTestBase, IClassFixture<ApiServerFixture>, IDisposable
    {
        /// <summary>Action sheet answers in order; with none queued the first button is taken.</summary>
        private readonly Queue<string> _sheetAnswers = new Queue<string>();
        private readonly Queue<string> _promptAnswers = new Queue<string>();
        private readonly List<string[]> _sheets = new List<string[]>();

        public ProJobTests(ApiServerFixture fixture) : base(fixture)
        {
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
            {
                var buttons = sheet.Buttons.ToArray();
                _sheets.Add(buttons);
                sheet.SetResult(_sheetAnswers.Count > 0 ? _sheetAnswers.Dequeue() : buttons.First());
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, prompt) =>
                prompt.SetResult(_promptAnswers.Count > 0 ? _promptAnswers.Dequeue() : null));
            string photo = Path.Combine(HeadlessPlatformFixture.DataFolder, "pro-photo.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg=="));
            MediaPicker.PathRequested = title => Task.FromResult(photo);
        }

        void IDisposable.Dispose()
        {
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            MediaPicker.PathRequested = null;
            // Signed out, as the next test's start expects.
            Run(() =>
            {
                Application.Current.MainPage = new ContentPage();
                Settings.Logout();
                Settings.IsPro = false;
            });
            Dispose();
        }

        /// <summary>
        /// Waits until <paramref name="done"/> holds and still holds a moment later: a load that a
        /// control's feedback starts a second time has ended too.
        /// </summary>
        private static void WaitUntilStill(Func<bool> done)
        {
            do
            {
                WaitFor(done);
            }
            while (Forms.PumpMainThreadUntil(() => !done(), TimeSpan.FromMilliseconds(300)));
        }

        private static Page TopPage => Shell.Current.Navigation.NavigationStack.Last() ?? Shell.Current.CurrentPage;

        private static T Top<T>() where T : class => TopPage?.BindingContext as T;

        /// <summary>
        /// Signs Bruno in and opens the shell on an outlet's pro item, as the flyout does: the
        /// shell initializes the home view model for that outlet, and its home page is made as the
        /// shell renderer makes it.
        /// </summary>
        private async Task<HomeBackendViewModel> OpenProHomeAsync(int outletID)
        {
            await SignInAsync("bruno@example.com", "4321");
            DependencyService.Register<IStatusBarStyleManager, PagesTests.TestStatusBarStyleManager>();
            var shell = new AppShellView();
            Application.Current.MainPage = shell;
            WaitFor(() => shell.Items.OfType<ProAccountFlyoutItem>().Any(x => x.TenantOutlet.ID == outletID));
            shell.CurrentItem = shell.Items.OfType<ProAccountFlyoutItem>().Single(x => x.TenantOutlet.ID == outletID);
            ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
            var home = Resolve<HomeBackendViewModel>();
            WaitFor(() => home.CurrentTenantOutlet?.ID == outletID && Resolve<ProAccountSettingsViewModel>().BookingItems != null);
            return home;
        }

        /// <summary>
        /// Opens the pro item's settings tab (the third) as a tap on it does, with its page made as
        /// the shell renderer makes it.
        /// </summary>
        private static ProAccountSettingsViewModel OpenSettingsTab()
        {
            var shell = (Shell)Application.Current.MainPage;
            shell.CurrentItem.CurrentItem = shell.CurrentItem.Items[2];
            var page = (Page)((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
            return (ProAccountSettingsViewModel)page.BindingContext;
        }

        /// <summary>The next day from today + <paramref name="days"/> on which the outlet opens (not a Sunday).</summary>
        private static DateTime OpenDay(int days)
        {
            var day = DateTime.Today.AddDays(days);
            return day.DayOfWeek == DayOfWeek.Sunday ? day.AddDays(1) : day;
        }

        #region Jobs

        /// <summary>
        /// Job 21: the outlet's bookings as agenda, day grid and month; today; a new booking started
        /// on the item picked from the sheet.
        /// </summary>
        [Fact]
        public void Pro_home_shows_the_outlets_bookings_by_agenda_day_and_month_and_starts_a_booking() => Run(async () =>
        {
            var home = await OpenProHomeAsync(1);
            var tennisDay = DateTime.Today.AddDays(2);

            WaitFor(() => home.AgendaItems.Any(x => !x.IsGroup && x.Booking.TransactionNo == "BK000001"));
            Assert.Contains(home.AgendaItems, x => x.IsGroup && x.GroupDate == DateTime.Today.AddDays(1));
            Assert.Contains(home.AgendaItems, x => !x.IsGroup && x.Booking.TransactionNo == "BK000004");

            home.CommandSetCalendarView.Execute(CalendarView.Day);
            home.CommandDateChanged.Execute((DateTime?)tennisDay);
            WaitFor(() => home.BookingSlots.Any(x => x.Text == "Alice Martin"));
            Assert.Equal(new TimeSpan?[] { TimeSpan.FromHours(10) }, home.BookingSlots.Where(x => x.Text == "Alice Martin").Select(x => x.StartTime));
            home.CommandFocusToday.Execute(null);
            Assert.Equal("Today", home.CalendarViewDescription);

            home.CommandSetCalendarView.Execute(CalendarView.Month);
            WaitFor(() => home.MonthEventDates?.Contains(tennisDay) == true);

            _sheetAnswers.Enqueue("Tennis court 1");
            home.CommandAddNewBooking.Execute(null);
            WaitFor(() => Top<NewBookingViewModel>()?.BookingItem?.ID == 1);
            Assert.True(Top<NewBookingViewModel>().IsPro);
            Assert.Contains("Sunrise yoga class", _sheets.Last());
        });

        /// <summary>
        /// Job 22: on the pro's new booking, the participant is looked up by part of a name and the
        /// member chosen comes back to the booking, which is saved and shows in the agenda.
        /// </summary>
        [Fact]
        public void A_member_found_by_name_is_the_participant_of_the_pros_booking() => Run(async () =>
        {
            var home = await OpenProHomeAsync(1);
            WaitFor(() => home.AgendaItems.Count > 0 && !home.IsBusy);
            _sheetAnswers.Enqueue("Tennis court 1");
            home.CommandAddNewBooking.Execute(null);
            WaitFor(() => Top<NewBookingViewModel>()?.BookingItem?.ID == 1);
            var newBooking = Top<NewBookingViewModel>();
            // Today's slots first: a load still under way would land after the chosen day's.
            WaitFor(() => newBooking.SelectedDate == DateTime.Today && !newBooking.IsLoadingBookingSlots);
            newBooking.CommandDateChanged.Execute((DateTime?)OpenDay(5));
            WaitUntilStill(() => newBooking.SelectedDate == OpenDay(5) && !newBooking.IsLoadingBookingSlots && newBooking.BookingSlots.Any(x => x.Date == OpenDay(5) && x.StartTime == TimeSpan.FromHours(15)));
            newBooking.CommandHourCalendarSlotTapped.Execute(newBooking.BookingSlots.Single(x => x.StartTime == TimeSpan.FromHours(15)));
            newBooking.CommandBookNow.Execute(null);
            WaitFor(() => Toasts.Contains("Contact Name is required"));
            Tree(TopPage).OfType<Entry>().Single(x => x.Placeholder == "Name").Text = "Marc Leroy";
            newBooking.CommandBookNow.Execute(null);
            WaitFor(() => Top<NewBookingPopupViewModel>()?.Booking?.BookingParticipants?.Count == 1 && !Top<NewBookingPopupViewModel>().IsBusy);
            var popup = Top<NewBookingPopupViewModel>();

            popup.CommandParticipantTapped.Execute(popup.Booking.BookingParticipants[0]);
            popup.CommandSearchConsumerMember.Execute(null);
            WaitFor(() => Top<ConsumerMemberSearchViewModel>() != null);
            var search = Top<ConsumerMemberSearchViewModel>();
            search.SearchText = "ali";
            search.CommandSearchTextChanged.Execute(null);
            WaitFor(() => search.DataSource.Count > 0);
            // Picked on the page's list, whose selection runs CommandSelectedItemChanged.
            search.SelectedItem = search.DataSource.Single(x => x.Name == "Alice Martin");
            WaitFor(() => TopPage is NewBookingPopupView && popup.SelectedBookingParticipant?.ConsumerID == 1 && !popup.IsLoading);
            popup.CommandAcceptParticipant.Execute(null);
            popup.CommandSaveBooking.Execute(null);

            WaitFor(() => home.AgendaItems.Any(x => !x.IsGroup && x.Booking.ContactName == "Marc Leroy"));
            Assert.Contains("Booking has been successfully created.", Alerts);
            var stored = Server.State.Rows("Booking").Single(x => x.Str("ContactName") == "Marc Leroy");
            Assert.Equal(new int?[] { 1 }, stored.Rows("BookingParticipants").Select(x => x.Int("ConsumerID")));
        });

        /// <summary>
        /// Job 23: the private outlet's settings list its services, time off and members; a mistyped
        /// address is refused, a new one invited, then removed.
        /// </summary>
        [Fact]
        public void Pro_settings_invite_a_member_to_the_private_outlet_and_remove_the_invitation() => Run(async () =>
        {
            await OpenProHomeAsync(3);
            var settings = OpenSettingsTab();
            WaitFor(() => settings.Members?.Count > 0 && settings.TimeOffs != null);
            Assert.True(settings.IsPrivate);
            Assert.Equal("Old Town Courts & Rooms", settings.TenantOutlet.Name);
            Assert.Contains(settings.BookingItems, x => x.Name == "Meeting room (full day)");

            _promptAnswers.Enqueue("erin.example.com");
            settings.CommandInviteMember.Execute(null);
            WaitFor(() => Toasts.Contains("Invalid email is supplied"));
            _promptAnswers.Enqueue("erin@example.com");
            settings.CommandInviteMember.Execute(null);
            WaitFor(() => settings.Members.Any(x => x.Consumer_Email == "erin@example.com"));
            Assert.Contains("The new member will receive an invitation and instructions to register.", Toasts);

            settings.CommandMemberTapped.Execute(settings.Members.Single(x => x.Consumer_Email == "erin@example.com"));
            WaitFor(() => !settings.Members.Any(x => x.Consumer_Email == "erin@example.com"));
            Assert.True(Server.State.Rows("TenantOutletMember").Single(x => x.Str("Consumer_Email") == "erin@example.com").Is("IsDeleted"));
        });

        /// <summary>
        /// Job 24: a service opened from the settings gets a photo and its own hours (Monday's first
        /// period removed, Tuesday's start picked on the page), and is saved under a new name.
        /// </summary>
        [Fact]
        public void A_service_is_saved_with_a_new_photo_name_and_hours() => Run(async () =>
        {
            await OpenProHomeAsync(3);
            var settings = OpenSettingsTab();
            settings.CommandBookingItemTapped.Execute(settings.BookingItems.Single(x => x.ID == 4));
            WaitFor(() => Top<ProBookingItemViewModel>()?.BookingItem?.OpeningHours?.FirstOrDefault()?.WeeklyDayOfWeek == (int)DayOfWeek.Tuesday);
            var service = Top<ProBookingItemViewModel>();
            Assert.Equal(new[] { "Tuesday", "", "Wednesday", "", "Thursday", "", "Friday", "", "Saturday", "Sunday", "Monday", "" },
                service.BookingItem.OpeningHours.Select(x => x.WeekDay));

            service.CommandEditPhoto.Execute(null);
            WaitFor(() => service.BookingItem.HasNewIcon);
            service.CommandRemoveBusinessHour.Execute(service.BookingItem.OpeningHours.First(x => x.WeeklyDayOfWeek == 1));
            Tree(TopPage).OfType<TimePicker>().First(x => x.BindingContext == service.BookingItem.OpeningHours[0]).Time = new TimeSpan(9, 30, 0);
            service.BookingItem.Name = "Padel court (covered)";
            service.CommandSaveBookingItem.Execute(null);

            WaitFor(() => settings.BookingItems.Any(x => x.Name == "Padel court (covered)"));
            var stored = Server.State.Rows("BookingItem").Single(x => x.Id() == 4);
            Assert.Contains("/media/", stored.Str("IconUrl"));
            Assert.Equal(new[] { "13:00:00" }, stored.Rows("OpeningHours").Where(x => x.Int("WeeklyDayOfWeek") == 1).Select(x => x.Str("StartTime")));
            Assert.Equal(new[] { "09:30:00", "13:00:00" }, stored.Rows("OpeningHours").Where(x => x.Int("WeeklyDayOfWeek") == 2).Select(x => x.Str("StartTime")));
        });

        /// <summary>
        /// Job 25: the outlet opened from the settings shows its week, gets a photo and a new city,
        /// and is saved.
        /// </summary>
        [Fact]
        public void The_outlet_is_saved_with_a_new_photo_and_city() => Run(async () =>
        {
            await OpenProHomeAsync(1);
            var settings = OpenSettingsTab();
            settings.CommandEditAccountInfo.Execute(null);
            WaitFor(() => Top<ProTenantOutletViewModel>()?.TenantOutlet?.BusinessHours?.FirstOrDefault()?.WeeklyDayOfWeek == (int)DayOfWeek.Tuesday);
            var outlet = Top<ProTenantOutletViewModel>();
            Assert.Equal(new[] { "Tuesday 08:00 - 20:00", "Wednesday 08:00 - 20:00", "Thursday 08:00 - 20:00", "Friday 08:00 - 20:00",
                "Saturday 08:00 - 20:00", "Sunday Closed", "Monday 08:00 - 20:00" }, outlet.TenantOutlet.BusinessHours.Select(x => x.ToString()));

            outlet.CommandEditPhoto.Execute(null);
            WaitFor(() => outlet.TenantOutlet.HasNewIcon);
            outlet.TenantOutlet.CityLocation = "Port Town North";
            outlet.CommandSaveTenantOutlet.Execute(null);

            WaitFor(() => settings.TenantOutlet.CityLocation == "Port Town North");
            var stored = Server.State.Rows("TenantOutlet").Single(x => x.Id() == 1);
            Assert.Equal("Port Town North", stored.Str("CityLocation"));
            Assert.Contains("/media/", stored.Str("IconUrl"));
        });

        /// <summary>
        /// Job 26: time off over Alice's court booking lists it as a conflict; confirmed, it is saved
        /// and listed in the settings.
        /// </summary>
        [Fact]
        public void Time_off_lists_the_bookings_it_clashes_with_and_is_saved_once_confirmed() => Run(async () =>
        {
            await OpenProHomeAsync(1);
            var settings = OpenSettingsTab();
            settings.CommandAddNewTimeOff.Execute(null);
            WaitFor(() => Top<ProTimeOffViewModel>()?.TimeOff != null);
            var timeOff = Top<ProTimeOffViewModel>();
            timeOff.TimeOff.Title = "Net repairs";
            timeOff.TimeOff.StartDatePicker = timeOff.TimeOff.EndDatePicker = DateTime.Today.AddDays(2);
            timeOff.TimeOff.EndTimePicker = TimeSpan.FromHours(12);
            timeOff.TimeOff.StartTimePicker = TimeSpan.FromHours(9);

            timeOff.CommandLoadConflictBookings.Execute(null);
            WaitFor(() => timeOff.TimeOff.HasConflictBookingsLoaded);
            Assert.Equal(new[] { "BK000001" }, timeOff.TimeOff.ConflictBookings.Select(x => x.TransactionNo));
            timeOff.CommandSave.Execute(null);

            WaitFor(() => settings.TimeOffs.Any(x => x.Title == "Net repairs"));
            Assert.NotEmpty(Alerts);
            Assert.Single(Server.State.Rows("TimeOff"), x => x.Str("Title") == "Net repairs" && x.Int("TenantOutletID") == 1);
        });

        /// <summary>
        /// Job 27: the outlet's bookings page lists upcoming and past bookings, searched by contact
        /// name; one opens in the pro's booking detail.
        /// </summary>
        [Fact]
        public void The_outlets_bookings_are_listed_searched_and_opened() => Run(async () =>
        {
            await OpenProHomeAsync(1);
            var page = new QueryBookingBackendView();
            var bookings = (QueryBookingBackendViewModel)page.BindingContext;
            var list = Tree(page).OfType<CollectionView>().Single();
            page.SendAppearing();
            WaitFor(() => bookings.BookingsSource?.Count == 2 && !bookings.IsLoadingBooking);
            var groups = ((IEnumerable)list.ItemsSource).Cast<QueryBookingGroup>().ToList();
            Assert.Equal(new[] { "Upcoming", "History" }, groups.Select(x => x.GroupName));
            Assert.Contains("BK000001", groups[0].Select(x => x.TransactionNo));
            Assert.Equal(new[] { "BK000002" }, groups[1].Select(x => x.TransactionNo));

            bookings.SearchText = "lice";
            bookings.CommandSearchTextChanged.Execute(null);
            WaitFor(() => !bookings.IsLoadingBooking && bookings.BookingsSource.Count == 2);
            Assert.Equal(new[] { "Alice Martin" }, bookings.BookingsSource.SelectMany(x => x).Select(x => x.ContactName).Distinct());

            bookings.CommandBookingSelected.Execute(bookings.BookingsSource[0].First(x => x.TransactionNo == "BK000001"));
            WaitFor(() => Top<BookingDetailViewModel>()?.Booking?.TransactionNo == "BK000001");
            Assert.True(Top<BookingDetailViewModel>().IsPro);

            Server.State.ById("Booking", 2).Set("ContactName", "Alice D'Souza");
            bookings.SearchText = "d'souza";
            bookings.CommandSearchTextChanged.Execute(null);
            WaitFor(() => !bookings.IsLoadingBooking && bookings.BookingsSource.Count == 2);
            Assert.Equal(new[] { "BK000002" }, bookings.BookingsSource.SelectMany(x => x).Select(x => x.TransactionNo));
        });

        #endregion

        #region Rules

        /// <summary>
        /// A service's own hours: a period added to an open day runs from its end to the first open
        /// period's end; a closed day reopens with that period's times; removing the first of a
        /// day's two periods leaves the other carrying the day's name; removing a day's last
        /// period closes the day and keeps its row.
        /// </summary>
        [Fact]
        public void Business_hours_keep_a_row_a_day_as_periods_are_added_and_removed() => Run(() =>
        {
            var service = Resolve<ProBookingItemViewModel>();
            var hours = Resolve<MobileConsumer.Services.IOccurrenceService>().GetDefaultBusinessHoursClosed();
            hours[0].IsClosed = false;
            hours[0].EndTime = TimeSpan.FromHours(12);
            var wednesday = hours[1];
            wednesday.IsClosed = false;
            wednesday.StartTime = TimeSpan.FromHours(7);
            wednesday.EndTime = TimeSpan.FromHours(10);
            service.BookingItem = new BookingItem { OpeningHours = new ObservableCollection<Occurrence>(hours) };

            service.CommandAddBusinessHour.Execute(wednesday);
            service.CommandAddBusinessHour.Execute(hours[2]);
            service.CommandRemoveBusinessHour.Execute(wednesday);
            Assert.Equal(new[] { "Tuesday 08:00 - 12:00", "Wednesday 10:00 - 12:00", "Thursday 08:00 - 12:00" },
                service.BookingItem.OpeningHours.Take(3).Select(x => $"{x.WeekDay} {x.StartTime:hh\\:mm} - {x.EndTime:hh\\:mm}"));

            service.CommandRemoveBusinessHour.Execute(service.BookingItem.OpeningHours[1]);
            Assert.True(service.BookingItem.OpeningHours[1].IsClosed);
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 1 }, service.BookingItem.OpeningHours.Select(x => x.WeeklyDayOfWeek));
        });

        /// <summary>
        /// A new service is sent only with a name and a maximum duration not below the minimum;
        /// then it is inserted (not updated) and listed in the settings.
        /// </summary>
        [Fact]
        public void A_new_service_is_inserted_once_its_name_and_durations_are_valid() => Run(async () =>
        {
            await OpenProHomeAsync(1);
            var settings = OpenSettingsTab();
            settings.CommandAddNewService.Execute(null);
            WaitFor(() => Top<ProBookingItemViewModel>()?.BookingItem?.TenantOutletID == 1);
            var service = Top<ProBookingItemViewModel>();
            int services = Server.State.Rows("BookingItem").Count;
            service.BookingItem.SelectedBookingDurationPattern = service.SystemDurationPatterns.First();
            service.BookingItem.MinimumBookingDuration_TotalMinutes = 60;
            service.BookingItem.MaximumBookingDuration_TotalMinutes = 30;

            service.CommandSaveBookingItem.Execute(null);
            service.BookingItem.Name = "Squash court";
            service.CommandSaveBookingItem.Execute(null);
            Assert.Same(service, Top<ProBookingItemViewModel>());
            Assert.Equal(services, Server.State.Rows("BookingItem").Count);

            service.BookingItem.MaximumBookingDuration_TotalMinutes = 120;
            service.CommandSaveBookingItem.Execute(null);
            WaitFor(() => settings.BookingItems.Any(x => x.Name == "Squash court"));
            Assert.Equal(1, Server.State.Rows("BookingItem").Single(x => x.Str("Name") == "Squash court").Int("TenantOutletID"));
        });

        /// <summary>
        /// Time off is not saved without a title or with an empty range; its pickers keep the end
        /// from falling before the start, the range is read in the outlet's offset (+01:00 for Old
        /// Town), and a changed picker drops the conflicts loaded before.
        /// </summary>
        [Fact]
        public void Time_off_needs_a_title_and_a_range_and_its_pickers_keep_the_end_after_the_start() => Run(async () =>
        {
            await SignInAsync("bruno@example.com", "4321");
            var timeOff = Resolve<ProTimeOffViewModel>();
            await timeOff.InitializeAsync(new ProTimeOffViewModelParameter { IsAddNew = true, TenantOutlet = new TenantOutlet { ID = 3, UtcOffsetInMinutes = 60 } });
            var day = DateTime.Today.AddDays(9);
            int timeOffs = Server.State.Rows("TimeOff").Count;

            timeOff.TimeOff.Title = "Staff day";
            timeOff.CommandSave.Execute(null);
            timeOff.TimeOff.StartDatePicker = day;
            timeOff.TimeOff.EndTimePicker = TimeSpan.FromHours(10);
            timeOff.TimeOff.StartTimePicker = TimeSpan.FromHours(11);
            Assert.Equal((day, TimeSpan.FromHours(11)), (timeOff.TimeOff.EndDatePicker, timeOff.TimeOff.EndTimePicker));
            timeOff.TimeOff.EndTimePicker = TimeSpan.FromHours(9);
            Assert.Equal(TimeSpan.FromHours(9), timeOff.TimeOff.StartTimePicker);
            timeOff.TimeOff.EndTimePicker = TimeSpan.FromHours(12);
            timeOff.TimeOff.Title = "";
            timeOff.CommandSave.Execute(null);
            Assert.Equal(timeOffs, Server.State.Rows("TimeOff").Count);

            timeOff.CommandLoadConflictBookings.Execute(null);
            WaitFor(() => timeOff.TimeOff.HasConflictBookingsLoaded);
            Assert.Equal(new DateTimeOffset(day.Year, day.Month, day.Day, 9, 0, 0, TimeSpan.FromHours(1)), timeOff.TimeOff.StartAt);
            timeOff.TimeOff.EndTimePicker = TimeSpan.FromHours(13);
            Assert.False(timeOff.TimeOff.HasConflictBookingsLoaded);
        });

        /// <summary>
        /// The outlet's calendars: a stay shows under its first and last day in the agenda (and
        /// again so when it is handed back, or under its first day alone once it ends there) and on
        /// each of its days in the month; the day grid marks the hours a booking starts and ends
        /// in; a month day with two bookings asks which one to open.
        /// </summary>
        [Fact]
        public void The_calendars_place_each_booking_on_the_days_and_hours_it_covers() => Run(async () =>
        {
            var stay = DateTime.Today.AddDays(3);
            var courtDay = DateTime.Today.AddDays(6);
            Server.State.Gate.Wait();
            try
            {
                foreach (var (item, name, start, end) in new[] { (5, "Paul Neveu", stay.AddHours(9), stay.AddDays(2).AddHours(17)),
                    (4, "Dana Sy", courtDay.AddHours(14), courtDay.AddHours(15)), (4, "Erin Fox", courtDay.AddHours(9), courtDay.AddHours(11)) })
                {
                    Server.State.Insert("Booking", Json.Obj().Set("BookingItemID", item).Set("TenantOutletID", 3).Set("TenantID", 3).Set("ContactName", name)
                        .Set("StartAt", new DateTimeOffset(start)).Set("EndAt", new DateTimeOffset(end)).Set("SystemBookingStatusID", 1), 2);
                }
            }
            finally
            {
                Server.State.Gate.Release();
            }

            var home = await OpenProHomeAsync(3);
            WaitFor(() => home.AgendaBookings.Count == 3);
            IEnumerable<string> Agenda() => home.AgendaItems.Select(x => x.IsGroup ? x.GroupDate.ToString("dd") : x.Booking.ContactName + (x.IsArrival ? "" : " leaves"));
            var courtRows = new[] { courtDay.ToString("dd"), "Erin Fox", "Dana Sy" };
            Assert.Equal(new[] { stay.ToString("dd"), "Paul Neveu", stay.AddDays(2).ToString("dd"), "Paul Neveu leaves" }.Concat(courtRows), Agenda());

            // The stay comes back from its detail page as it is, then ending on its first day.
            foreach (var (end, rows) in new[] { (stay.AddDays(2).AddHours(17), Agenda().ToArray()), (stay.AddHours(17), new[] { stay.ToString("dd"), "Paul Neveu" }.Concat(courtRows).ToArray()) })
            {
                home.CommandBookingSelected.Execute(home.AgendaBookings.Single(x => x.ContactName == "Paul Neveu"));
                WaitFor(() => Top<BookingDetailViewModel>()?.Booking?.ContactName == "Paul Neveu");
                var detail = Top<BookingDetailViewModel>();
                detail.Booking.EndAt = new DateTimeOffset(end);
                await detail.GoBackAsync(detail.Booking);
                Assert.Equal(rows, Agenda());
            }

            home.CommandSetCalendarView.Execute(CalendarView.Day);
            home.CommandDateChanged.Execute((DateTime?)courtDay);
            WaitFor(() => home.BookingSlots.Count(x => x.IsSelected) == 3);
            Assert.Equal(new[] { "09 Erin Fox", "10 Erin Fox", "14 Dana Sy" }, home.BookingSlots.Where(x => x.IsSelected).Select(x => $"{x.StartTime:hh} {x.Text}"));

            home.CommandSetCalendarView.Execute(CalendarView.Month);
            WaitFor(() => home.MonthEventDates?.Contains(courtDay) == true);
            Assert.Subset(home.MonthEventDates.ToHashSet(), new HashSet<DateTime> { stay, stay.AddDays(1), stay.AddDays(2), courtDay });
            _sheetAnswers.Enqueue("14:00: Dana Sy");
            home.CalendarMonthButtonTappedCommand.Execute(new CustomCalendarButton { Date = courtDay });
            WaitFor(() => Top<BookingDetailViewModel>()?.Booking?.ContactName == "Dana Sy");
            Assert.Equal(new[] { "9:00: Erin Fox", "14:00: Dana Sy" }, _sheets.Last());
        });

        #endregion

        private static IEnumerable<Element> Tree(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));
    }
}
