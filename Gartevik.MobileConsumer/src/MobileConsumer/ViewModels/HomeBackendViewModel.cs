/*
 * Loads the bookings of one tenant outlet linked to the signed-in consumer and shows them in three
 * calendar views: an agenda list, a single day split into hourly slots, and a month grid marked
 * with booked dates. InitializeViewModel resets state, resolves the outlet through LoadProAccount
 * and then calls RefreshCalendarData, which picks the agenda, day or month loader from
 * CurrentCalendarView. Changing the view, the date or the booking-item filter goes back through
 * the same dispatcher. Each loader builds a text criteria string for IGenericService and adds the
 * selected booking item as an extra clause when one is set. The agenda is one flat AgendaItems
 * list of date headers and booking entries, which InsertOrUpdateBooking_V2 keeps in date and
 * start-time order, while the view talks to this class through commands and the scroll and
 * view-change events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Extensions;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Xamarin.Forms;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// Members such as IsBusy, IsLoading, NavigationService and the InitializeAsync and
    /// OnViewAppearing hooks come from ViewModelBase. Most setters below only store the value and
    /// raise OnPropertyChanged so that bindings refresh.
    /// </summary>
    public class HomeBackendViewModel : ViewModelBase
    {
        #region --- Fields ---

        private string _name;
        private ObservableCollection<TenantOutlet> _tenantOutlets;
        private TenantOutlet _currentTenantOutlet;
        /// <summary>
        /// Holds one entry per booking filed into the agenda, and is updated only on the arrival
        /// pass of InsertOrUpdateBooking_V2.
        /// </summary>
        private ObservableCollection<Booking> _agendaBookings;
        private ObservableCollection<BookingGroup> _bookingGroups;
        private bool _isCalendarViewSelectionVisible;
        private CalendarView _currentCalendarView;
        private DateTime? _selectedDate;
        private DateTime? _minimumDate;
        private DateTime? _maximumDate;
        private ObservableCollection<BookingSlot> _bookingSlots;
        private bool _hasMultipleTenantOutlets;
        /// <summary>
        /// Index into AgendaItems that the view reports for the topmost visible row; the property
        /// setter turns it into FirstVisibleAgendaItem.
        /// </summary>
        private int? _agenda_FirstVisibleItemIndex;
        private string _agenda_DateTitle;
        private BookingGroup _agendaFirstVisibleBookingGroup;
        private ObservableCollection<AgendaItem> _agendaItems;
        private AgendaItem _firstVisibleAgendaItem;
        private bool _hasMultipleBookingItems;
        /// <summary>
        /// Holds the local dates touched by at least one booking in the month query range; a date
        /// repeats when several bookings cover it.
        /// </summary>
        private List<DateTime> _monthEventDates;

        #endregion

        #region --- Events ---

        /// <summary>
        /// Raised after the first agenda page loads and carries the header to scroll to; the
        /// argument is null when the agenda has no headers.
        /// </summary>
        public event EventHandler<AgendaItem> OnAgendaCalendarScrollToDateRequested;
        /// <summary>
        /// Raised by OnFocusToday with today's date so the horizontal day strip can scroll back to
        /// it.
        /// </summary>
        public event EventHandler<DateTimeOffset> OnHorizontalCalendarScrollToDateRequested;
        /// <summary>
        /// Raised from the CurrentCalendarView setter on every assignment, even when the same view
        /// is assigned again.
        /// </summary>
        public event EventHandler<CalendarView> OnCurrentCalendarViewChanged;

        #endregion

        #region --- Properties ---

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public ObservableCollection<TenantOutlet> TenantOutlets
        {
            get => _tenantOutlets;
            set
            {
                _tenantOutlets = value;
                OnPropertyChanged(nameof(TenantOutlets));
            }
        }

        public TenantOutlet CurrentTenantOutlet
        {
            get => _currentTenantOutlet;
            set
            {
                _currentTenantOutlet = value;
                OnPropertyChanged(nameof(CurrentTenantOutlet));
            }
        }

        public ObservableCollection<Booking> AgendaBookings
        {
            get => _agendaBookings;
            set
            {
                _agendaBookings = value;
                OnPropertyChanged(nameof(AgendaBookings));
            }
        }

        public ObservableCollection<BookingGroup> BookingGroups
        {
            get => _bookingGroups;
            set
            {
                _bookingGroups = value;
                OnPropertyChanged(nameof(BookingGroups));
            }
        }

        public ObservableCollection<AgendaItem> AgendaItems
        {
            get => _agendaItems;
            set
            {
                _agendaItems = value;
                OnPropertyChanged(nameof(AgendaItems));
            }
        }

        /// <summary>
        /// This is what is actually shown on screen (formatted datetime);
        /// </summary>
        public string Agenda_DateTitle
        {
            get => _agenda_DateTitle;
            set
            {
                _agenda_DateTitle = value;
                OnPropertyChanged(nameof(Agenda_DateTitle));
            }
        }

        public BookingGroup AgendaFirstVisibleBookingGroup
        {
            get => _agendaFirstVisibleBookingGroup;
            set
            {
                _agendaFirstVisibleBookingGroup = value;
                OnPropertyChanged(nameof(AgendaFirstVisibleBookingGroup));
            }
        }

        public AgendaItem FirstVisibleAgendaItem
        {
            get => _firstVisibleAgendaItem;
            set
            {
                _firstVisibleAgendaItem = value;
                OnPropertyChanged(nameof(FirstVisibleAgendaItem));
            }
        }

        /// <summary>
        /// this is the index that is our first visible item that was last touched/scrolled.
        /// This allows us to figure out what our header should read.
        /// This should always represent the "first visible item" on screen.
        /// </summary>
        public int? Agenda_FirstVisibleItemIndex
        {
            get => _agenda_FirstVisibleItemIndex;
            set
            {
                _agenda_FirstVisibleItemIndex = value;
                OnPropertyChanged(nameof(Agenda_FirstVisibleItemIndex));

                // An index past the end of AgendaItems throws inside the indexer, and the empty
                // catch swallows it, so FirstVisibleAgendaItem keeps its previous value. A null
                // index or a null list also leaves it unchanged.
                if(_agenda_FirstVisibleItemIndex.HasValue && AgendaItems != null)
                {
                    try
                    {
                        FirstVisibleAgendaItem = AgendaItems[_agenda_FirstVisibleItemIndex.Value];
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Gives the next agenda page to request. A forced agenda refresh resets it to 1, and each
        /// page received moves it on by one.
        /// </summary>
        public int BookingPage
        {
            get;
            set;
        }

        #region -- CurrentCalendarViewSelection Properties --

        public bool IsCalendarViewSelectionVisible
        {
            get => _isCalendarViewSelectionVisible;
            set
            {
                _isCalendarViewSelectionVisible = value;
                OnPropertyChanged(nameof(IsCalendarViewSelectionVisible));
            }
        }

        public CalendarView CurrentCalendarView
        {
            get => _currentCalendarView;
            set
            {
                // CalendarViewDescription and SelectedTabIndex are computed from this value, so
                // both are announced again here for bindings to pick up the new view.
                _currentCalendarView = value;
                OnPropertyChanged(nameof(CurrentCalendarView));
                OnPropertyChanged(nameof(CalendarViewDescription));
                OnPropertyChanged(nameof(SelectedTabIndex));

                if (OnCurrentCalendarViewChanged != null)
                    OnCurrentCalendarViewChanged(this, value);
            }
        }

        public string CalendarViewDescription
        {
            get
            {
                // The day view shows the selected date itself, or "Today", while the agenda and
                // month views show fixed translated labels; any other value gives an empty title.
                switch (CurrentCalendarView)
                {
                    case CalendarView.Agenda:
                        return Translator.Translate("Agenda");
                    case CalendarView.CalendarDay:
                        return DisplaySelectedDate;
                    case CalendarView.CalendarMonth:
                        return Translator.Translate("Calendar");
                    default:
                        return string.Empty;
                }
            }

        }

        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                // The description is announced again because in the day view it is the formatted
                // selected date.
                _selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
                OnPropertyChanged(nameof(CalendarViewDescription));
                OnPropertyChanged(nameof(DisplaySelectedDate));
            }
        }

        public string DisplaySelectedDate
        {
            // The comparison uses the full DateTime, so only a value at midnight of the current
            // day reads as "Today". Other dates show an abbreviated weekday, a two-digit day, an
            // abbreviated month and a four-digit year, and a null date gives an empty string.
            get => SelectedDate != null 
                ? SelectedDate == DateTime.Now.Date 
                ? Translator.Translate("Today")
                : SelectedDate.Value.Date.ToString("ddd dd MMM yyyy") 
                : String.Empty;
            
        }

        /// <summary>
        /// Only required for Mobile for Storing Agenda items (no other use that I can think off here);
        /// </summary>
        public DateTime? MinimumDate
        {
            get => _minimumDate;
            set
            {
                // LoadMonthCalendar uses this value and MaximumDate as its query bounds and reads
                // both with .Value, so both must be set before the month view loads.
                // InitializeViewModel sets them to today and two months ahead.
                _minimumDate = value;
                OnPropertyChanged(nameof(MinimumDate));
            }
        }

        /// <summary>
        /// Only required for Mobile for Storing Agenda items (no other use that I can think off here);
        /// </summary>
        public DateTime? MaximumDate
        {
            get => _maximumDate;
            set
            {
                _maximumDate = value;
                OnPropertyChanged(nameof(MaximumDate));
            }
        }

        public ObservableCollection<BookingSlot> BookingSlots
        {
            get => _bookingSlots;
            set
            {
                _bookingSlots = value;
                OnPropertyChanged(nameof(BookingSlots));
            }
        }

        public int SelectedTabIndex
        {
            get
            {
                // Maps the view to a tab position: agenda is 0, day is 1 and month is 2. Any
                // unlisted value falls back to the agenda tab.
                return CurrentCalendarView switch
                {
                    CalendarView.CalendarDay => 1,
                    CalendarView.CalendarMonth => 2,
                    _ => 0,
                };
            }
        }

        public List<DateTime> MonthEventDates
        {
            get => _monthEventDates;
            set
            {
                _monthEventDates = value;
                OnPropertyChanged(nameof(MonthEventDates));
            }
        }

        /// <summary>
        /// Full list from the last month load, holding only the fields that load asks for.
        /// OnMonthCalendarButtonTapped searches it for the bookings that cover a tapped day.
        /// </summary>
        public List<Booking> MonthBookings
        {
            get; set;
        }

        public BookingItem SelectedBookingItem
        {
            // Worked out from the IsSelected flags of the current outlet's booking items rather
            // than stored, so OnBookingItemSelected must raise its change notification itself.
            // When no flag is set it is null, and the loaders then add no booking-item filter.
            get => CurrentTenantOutlet != null && CurrentTenantOutlet.BookingItems != null 
                ? CurrentTenantOutlet.BookingItems.Where(X => X.IsSelected).FirstOrDefault()
                : null;
        }

        #endregion

        #region -- Commands Properties --

        /// <summary>
        /// Each command property is expression-bodied, so every read builds a new Command around
        /// the same handler.
        /// </summary>
        public ICommand CommandConsumer => new Command(() => OnConsumerTapped());

        public ICommand CommandAddNewBooking => new Command(() => OnAddNewBookingTapped());

        /// <summary>
        /// The command that shows the current calendar view selection
        /// </summary>
        public ICommand CommandShowCalendarViewSelection => new Command(() =>
        {
            // The toggle is ignored while busy, so the view selection cannot open during a
            // navigation started by another command.
            if (IsBusy == true)
                return;

            IsCalendarViewSelectionVisible = !IsCalendarViewSelectionVisible;
        });

        /// <summary>
        /// Set the current calendar view
        /// </summary>
        public ICommand CommandSetCalendarView => new Command<CalendarView>((param) =>
        {
            // SetCalendarView also hides the selection panel. The reload comes afterwards because
            // RefreshCalendarData picks its loader from the view just set.
            SetCalendarView(param);
            RefreshCalendarData();
        });

        public ICommand CommandSettings => new Command(() => OnSettingsTapped());

        /// <summary>
        /// The view's date is passed straight through, so a null from the view clears SelectedDate.
        /// </summary>
        public ICommand CommandDateChanged => new Command<DateTime?>((newDate) => OnCalendarDateChanged(newDate));

        /// <summary>
        /// Reset the horizontal calendar to focus on today
        /// </summary>
        public ICommand CommandFocusToday => new Command(() => OnFocusToday());

        public ICommand CommandBookingSelected => new Command<Booking>((param) => BookingSelected(param));

        public ICommand CommandShowFlyout => new Command(() => OnShowFlyout());

        /// <summary>
        /// The tapped month-grid button supplies the Date used to look up bookings.
        /// </summary>
        public ICommand CalendarMonthButtonTappedCommand => new Command<CustomCalendarButton>((param) => OnMonthCalendarButtonTapped(param));

        public ICommand CommandBookingItemSelected => new Command<BookingItem>((param) => OnBookingItemSelected(param));

        #endregion

        public bool HasMultipleTenantOutlets
        {
            get => _hasMultipleTenantOutlets;
            set
            {
                _hasMultipleTenantOutlets = value;
                OnPropertyChanged(nameof(HasMultipleTenantOutlets));
            }
        }

        public bool HasMultipleBookingItems
        {
            get => _hasMultipleBookingItems;
            set
            {
                _hasMultipleBookingItems = value;
                OnPropertyChanged(nameof(HasMultipleBookingItems));
            }
        }

        #endregion

        #region --- Constructors ---

        public HomeBackendViewModel(INavigationService navigationService) 
            : base(navigationService)
        {
        }

        #endregion

        #region --- Overrides ---

        /// <summary>
        /// This is async void, so callers cannot await it; errors from LoadProAccount reach the
        /// catch here and are handled rather than passed up. RefreshCalendarData runs only after
        /// the outlet has been resolved, because every loader reads CurrentTenantOutlet.
        /// </summary>
        public async void InitializeViewModel(TenantOutlet selectedTenantOutlet)
        {
            try
            {
                IsLoading = true;

                IsCalendarViewSelectionVisible = false;
                BookingPage = 1;

                // The outlet is cleared first, so if LoadProAccount finds no link the loaders see
                // a null outlet instead of a previous one.
                CurrentTenantOutlet = null;
                TenantOutlets = new ObservableCollection<TenantOutlet>();
                AgendaBookings = new ObservableCollection<Booking>();
                AgendaItems = new ObservableCollection<AgendaItem>();

                SetCalendarView(CalendarView.Agenda);

                // The month view queries this two-month window starting today. SelectedDate starts
                // at today's midnight, so DisplaySelectedDate reads "Today".
                MinimumDate = DateTime.Now.Date;
                MaximumDate = MinimumDate.Value.AddMonths(2);
                SelectedDate = DateTime.Now.Date;

                await LoadProAccount(selectedTenantOutlet);

                // RefreshCalendarData is async void and is not awaited, so the finally block below
                // clears IsLoading once the load reaches its first await. The agenda loader sets
                // and clears IsLoading on its own.
                RefreshCalendarData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();

                // Keeps only the text before the first space of the stored name, and a name
                // without spaces is used whole. A null name throws, and the catch passes the error
                // to the handler.
                Name = App.SettingsService.Name.Split(" ").FirstOrDefault();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Intialises the viewmodel data
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                await base.InitializeAsync(navigationData);

                // If we're passed a booking to refresh, refresh our record;
                if (navigationData is Booking booking)
                {
                    // The booking is filed again as an arrival, which also places or clears its
                    // departure entry, so the agenda shows that booking's current dates without a
                    // full reload.
                    InsertOrUpdateBooking_V2(booking, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region --- Private Helpers ---

        private async Task LoadProAccount(TenantOutlet tenantOutlet)
        {
            // If we don't have a tenant outlet, return;
            if (tenantOutlet == null)
            {
                // Finds the outlet the signed-in consumer is linked to and loads its booking
                // items. When the argument is null or no link is found, TenantOutlets stays empty
                // and CurrentTenantOutlet is left as it was.
                return;
            }

            try
            {
                // Create our New tenant outlets to bind to
                TenantOutlets = new ObservableCollection<TenantOutlet>();

                // Query Criteria - eg. CustomerID == 1
                var criteria = "(" + string.Format("({0}{1}{2})", "ConsumerID", ":equals:", App.SettingsService.ConsumerID) + ":and:" +
                                string.Format("({0}{1}{2})", "TenantOutletID", ":equals:", tenantOutlet.ID) + ")";

                // Search for any link between user and tenant outlet
                var consumerPros = await ViewModelLocator.Resolve<IGenericService>()
                    .GetItemsLiveAsync_Search<ConsumerPro>(criteria);

                // Get First Account Linked to User
                if (consumerPros == null || consumerPros.Count == 0)
                {
                    // This shouldn't happen. However, if we ever have a link between our user and 
                    // a tenant outlet that doesn't exist, fail gracefully.
                    return;
                }

                // Get First Item;
                var consumerPro = consumerPros.FirstOrDefault();

                // Once we have that, we can get our TenantOutlet
                // (just need to check whether we're a pro mobile model);
                var selectedTenantOutlet = await ViewModelLocator.Resolve<IGenericService>()
                    .GetItemLiveAsync<TenantOutlet>(consumerPro.TenantOutletID);

                // Only the first link returned is used, and the outlet is read again by the link's
                // TenantOutletID, so from here on the fetched record replaces the argument.
                if (selectedTenantOutlet != null)
                {
                    // Builds a single-clause filter, for example (TenantOutletID:equals:7), for
                    // the outlet's booking items.
                    var bookingItemCriteria = string.Format("({0}{1}{2})", 
                        "TenantOutletID", ":equals:", selectedTenantOutlet.ID);

                    var bookingItems = await ViewModelLocator.Resolve<IGenericService>()
                        .GetItemsLiveAsync_Search<BookingItem>(bookingItemCriteria);

                    // The booking items are attached to the outlet object, so SetTenantOutlet,
                    // SelectedBookingItem and OnAddNewBookingTapped all read them through
                    // CurrentTenantOutlet.
                    selectedTenantOutlet.BookingItems = bookingItems;

                    TenantOutlets.Add(selectedTenantOutlet);
                }

                // Set the current tenant
                SetTenantOutlet(selectedTenantOutlet);

                // Check if we have more than one 
                HasMultipleTenantOutlets = TenantOutlets.Count > 1;
            }
            catch (Exception ex)
            {
                // The error is logged and thrown again, so the catch in InitializeViewModel is the
                // one that handles it.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sets the current TenantOutlet
        /// </summary>
        /// <param name="selectedTenantOutlet">Selected tenant outlet.</param>
        private async void SetTenantOutlet(TenantOutlet selectedTenantOutlet)
        {
            // This method is async void and is called without await, so LoadProAccount carries on
            // as soon as the first settings InitializeAsync yields. Errors are handled here and
            // never reach the caller.
            try
            {
                // Set the current tenant outlet
                CurrentTenantOutlet = selectedTenantOutlet;

                // Let's keep track of our currently selected tenant outlet;
                App.SettingsService.Pro_CurrentTenantOutletID = CurrentTenantOutlet?.ID ?? 0;
                // Both values fall back to 0 and false when no outlet is set, so a previous
                // outlet's values are overwritten in either case.
                App.SettingsService.Pro_CurrentTenantOutletIsPrivate = CurrentTenantOutlet?.IsPrivate ?? false;

                // Check if we have multiple booking items;
                HasMultipleBookingItems = selectedTenantOutlet.BookingItems.Count > 1;

                // The settings and booking-query view models are cleaned up first. The settings
                // one is then resolved and initialised twice in this order: first with the outlet,
                // then with its booking items.
                ViewModelLocator.Cleanup(typeof(ProAccountSettingsViewModel));
                ViewModelLocator.Cleanup(typeof(QueryBookingBackendViewModel));

                // We need to initialise our ProAccountSettingsViewModel with this (for SettingsView);
                await ViewModelLocator.Resolve<ProAccountSettingsViewModel>()
                    .InitializeAsync(selectedTenantOutlet);

                // We need to initialise the booking items as well;
                await ViewModelLocator.Resolve<ProAccountSettingsViewModel>()
                    .InitializeAsync(selectedTenantOutlet.BookingItems);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Fetches one page of pending or accepted bookings that start after a week ago and files
        /// each one into the agenda. With forceRefresh it starts again from page 1 with empty
        /// collections, and the first page also triggers the initial scroll request.
        /// </summary>
        private async Task LoadAgendaCalendar(bool forceRefresh)
        {
            if (CurrentTenantOutlet == null)
            {
                return;
            }

            try
            {
                IsLoading = true;

                if (forceRefresh == true)
                {
                    BookingPage = 1;
                    BookingGroups = new ObservableCollection<BookingGroup>();
                    AgendaBookings = new ObservableCollection<Booking>();
                    AgendaItems = new ObservableCollection<AgendaItem>();
                }

                // now is captured once, so the query's lower bound (seven days before today's
                // date) and the "today" used to pick the scroll target agree.
                var now = DateTimeOffset.Now;
                var startDate = now.AddDays(-7).Date.ToHttpParameterDate();
                var endDate = now.AddDays(7).Date.ToHttpParameterDate();

                // Query Criteria - eg. CustomerID == 1
                var criteria = string.Format("({0}{1}{2}){3}", "TenantOutletID", ":equals:", CurrentTenantOutlet.ID, ":and:") +
                               string.Format("(StartAt{0}{1})", ":greater_than:", startDate) + ":and:" +
                               "(" + string.Format("({0}{1}{2})", "SystemBookingStatusID", ":equals:", (int)Shared.Enumerations.SystemBookingStatusEnum.Pending) +
                                     ":or:" + string.Format("({0}{1}{2})", "SystemBookingStatusID", ":equals:", (int)Shared.Enumerations.SystemBookingStatusEnum.Accepted) +
                                     ")";

                // The optional clause is added outside the existing parentheses, giving the shape
                // A:and:B:and:(C:or:D):and:E with no grouping around the whole chain.
                if (SelectedBookingItem != null)
                {
                    criteria += ":and:" + string.Format("({0}{1}{2})", "BookingItemID", ":equals:", SelectedBookingItem.ID);
                }

                // Get our results;
                var results = await ViewModelLocator.Resolve<IGenericService>()
                    .GetItemsLiveAsync_Search<Booking>(criteria, page: BookingPage,
                    sort_by: "StartAt",
                    sort_order: ApiSortOrder.ASC);

                if (results != null)
                {
                    // The page number is saved before it moves on, so the scroll request below
                    // fires only for the first page.
                    var originalPage = BookingPage;

                    // InitializeViewModel does not create BookingGroups, so a call without
                    // forceRefresh could otherwise find it null.
                    if (AgendaItems == null)
                        AgendaItems = new ObservableCollection<AgendaItem>();

                    if (BookingGroups == null)
                        BookingGroups = new ObservableCollection<BookingGroup>();

                    // Increase page number for our next batch;
                    BookingPage++;

                    // Bookings without StartAt are skipped. InsertOrUpdateBooking_V2 also reads
                    // EndAt.Value, so each remaining booking needs an end time as well, and filing
                    // it as an arrival also adds the departure entry for multi-day bookings.
                    foreach (Booking booking in results.Where(x => x.StartAt.HasValue))
                    {
                        InsertOrUpdateBooking_V2(booking, true);
                    }

                    if (originalPage == 1)
                    {
                        // By default, scroll to the first booking date from today;
                        if (OnAgendaCalendarScrollToDateRequested != null)
                        {
                            // Picks the earliest date header on or after today. Ordering by
                            // GroupDate first means FirstOrDefault returns the nearest upcoming
                            // day; for example, headers for yesterday, tomorrow and next week give
                            // tomorrow.
                            var agendaItem = 
                                AgendaItems.OrderBy(x => x.GroupDate)
                                .Where(x => x.IsGroup && x.GroupDate >= now.LocalDateTime.Date)
                                .FirstOrDefault();

                            // When every booked day is in the past, the latest header is chosen
                            // instead. With no headers at all the event is still raised, with
                            // null.
                            if (agendaItem == null)
                            {
                                agendaItem =
                                    AgendaItems.OrderBy(x => x.GroupDate)
                                    .Where(x => x.IsGroup)
                                    .LastOrDefault();
                            }

                            OnAgendaCalendarScrollToDateRequested(this, 
                                agendaItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task LoadDayCalendar()
        {
            // Rebuilds the hourly slots for SelectedDate and marks the ones touched by that day's
            // pending or accepted bookings. Nothing happens without an outlet or a selected date.
            if (CurrentTenantOutlet == null || SelectedDate == null)
            {
                return;
            }
            try
            {
                LoadDayCalendar_Slots();


                // The day runs from midnight to midnight in the outlet's own offset and is
                // converted to UTC for the query. For example, with an offset of +02:00 the
                // selected day runs from 22:00 UTC on the previous day to 22:00 UTC on the
                // selected day.
                var tempDate = new DateTimeOffset(DateTime.SpecifyKind(SelectedDate.Value, DateTimeKind.Unspecified), CurrentTenantOutlet.UtcOffset);
                DateTimeOffset today = new DateTimeOffset(DateTime.SpecifyKind(SelectedDate.Value.AddDays(1), DateTimeKind.Unspecified), CurrentTenantOutlet.UtcOffset);

                var localStartDate = tempDate.ToUniversalTime().DateTime;
                var localEndDate = today.ToUniversalTime().DateTime;


                var startDate = localStartDate.ToHttpParameterDateTime();
                var endDate = localEndDate.ToHttpParameterDateTime();

                // Query Criteria - eg. CustomerID == 1
                var criteria = "(" + string.Format("({0}{1}{2}){3}", "TenantOutletID", ":equals:", CurrentTenantOutlet.ID, ":and:") +
                               string.Format("(StartAt{0}{1})", ":greater_than:", startDate) + ":and:" +
                               string.Format("(StartAt{0}{1}))", ":less_than:", endDate) +

                               ":and:" +

                               "(" + string.Format("({0}{1}{2})", "SystemBookingStatusID", ":equals:", (int)Shared.Enumerations.SystemBookingStatusEnum.Pending) +
                                     ":or:" + string.Format("({0}{1}{2})", "SystemBookingStatusID", ":equals:", (int)Shared.Enumerations.SystemBookingStatusEnum.Accepted) +
                                     ")";

                if (SelectedBookingItem != null)
                {
                    criteria += ":and:" + string.Format("({0}{1}{2})", "BookingItemID", ":equals:", SelectedBookingItem.ID);
                }

                // Get our results;
                var results = await ViewModelLocator.Resolve<IGenericService>()
                    .GetItemsLiveAsync_Search<Booking>(criteria,
                    sort_by: "StartAt",
                    sort_order: ApiSortOrder.ASC);

                if (results != null)
                {
                    foreach (Booking booking in results)
                    {
                        // Bookings missing either end are skipped because the slot test below
                        // reads both StartAt and EndAt.
                        if (!booking.StartAt.HasValue)
                            continue;

                        if (!booking.EndAt.HasValue)
                            continue;

                        // A slot is marked when it is still available and contains the booking's
                        // start time, or, whether available or not, when it contains the end time.
                        // Times are compared as time of day in the device's local zone; for
                        // example, a booking from 09:15 to 09:45 marks only the 09:00 to 10:00
                        // slot. ToList collects all matches before any of them is changed.
                        foreach (BookingSlot item in BookingSlots.Where(x => 
                                (x.IsAvailable && x.StartTime <= booking.StartAt.Value.LocalDateTime.TimeOfDay && x.EndTime > booking.StartAt.Value.LocalDateTime.TimeOfDay) ||
                                (x.StartTime < booking.EndAt.Value.LocalDateTime.TimeOfDay && x.EndTime >= booking.EndAt.Value.LocalDateTime.TimeOfDay)
                                
                                ).ToList())
                        {
                            // A marked slot shows the booking's contact name and is no longer
                            // available, so a later booking that starts inside it can match only
                            // through its end time.
                            item.IsSelected = true;
                            item.IsAvailable = false;
                            item.Text = booking.ContactName;
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void LoadDayCalendar_Slots()
        {
            // Builds one-hour slots from midnight and stops when adding an hour leaves today's
            // date, which gives 24 slots, the last starting at 23:00. That last slot's EndTime is
            // the time of day of the next midnight, which is 00:00. Only times of day are stored,
            // so the slots serve any selected date.
            try
            {
                BookingSlots = new ObservableCollection<BookingSlot>();

                DateTime start = DateTime.Today.Date;
                DateTime end = start.Date;

                for (var dt = start; dt.Date == end; dt = dt.AddHours(1))
                {
                    var o = new BookingSlot()
                    {
                        BookingDurationPatternID = 1,
                        IsAvailable = true,
                        StartTime = dt.TimeOfDay,
                        EndTime = dt.AddHours(1).TimeOfDay
                    };

                    BookingSlots.Add(o);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async Task LoadMonthCalendar()
        {
            // Pages through every pending or accepted booking that starts between MinimumDate and
            // MaximumDate, ten at a time and with four fields only, and turns them into the booked
            // local dates for the month grid. SelectedDate is not used, so the range stays the one
            // set in InitializeViewModel.
            try
            {
                // The bounds are local midnights, and DateTime.ToUniversalTime converts them from
                // local time before they are formatted.
                var startDate = MinimumDate.Value.ToUniversalTime().ToHttpParameterDateTime();
                var endDate = MaximumDate.Value.ToUniversalTime().ToHttpParameterDateTime();

                var criteria = "(" + string.Format("({0}{1}{2}){3}", "TenantOutletID", ":equals:", CurrentTenantOutlet.ID, ":and:") +
                              string.Format("(StartAt{0}{1})", ":greater_than:", startDate) + ":and:" +
                              string.Format("(StartAt{0}{1}))", ":less_than:", endDate) +

                              ":and:" +

                               "(" + string.Format("({0}{1}{2})", "SystemBookingStatusID", ":equals:", (int)Shared.Enumerations.SystemBookingStatusEnum.Pending) +
                                     ":or:" + string.Format("({0}{1}{2})", "SystemBookingStatusID", ":equals:", (int)Shared.Enumerations.SystemBookingStatusEnum.Accepted) +
                                     ")";

                if (SelectedBookingItem != null)
                {
                    criteria += ":and:" + string.Format("({0}{1}{2})", "BookingItemID", ":equals:", SelectedBookingItem.ID);
                }

                // Only the identifier, contact name and times are requested, which is all the date
                // marks and the action-sheet labels need. A tapped booking is fetched again in
                // full before navigation.
                string fields = "GUID, ContactName, StartAt, EndAt";

                int page = 1;
                int per_page = 10;

                List<DateTime> tempBookings = new List<DateTime>();

                bool hasItemsLeft = true;
                MonthBookings = new List<Booking>();
                // The loop ends when the service returns null or a page shorter than per_page. For
                // example, 23 matches arrive as pages of 10, 10 and 3 and end after the third
                // request, while exactly 20 needs a fourth request that comes back short.
                while (hasItemsLeft == true)
                {
                    // Get our results;
                    var results = await ViewModelLocator.Resolve<IGenericService>()
                        .GetItemsLiveAsync_Search<Booking>(
                        criteria,
                        per_page: per_page,
                        page: page,
                        fields: fields,
                        sort_by: "StartAt",
                        sort_order: ApiSortOrder.ASC);

                    if (results == null)
                    {
                        break;
                    }

                    foreach (var result in results)
                    {
                        MonthBookings.Add(result);
                        // A booking within one local day adds that date once. A longer booking
                        // adds every local date from start to end inclusive, so a booking from one
                        // evening to the morning two days later adds three dates.
                        if (result.StartAt.Value.ToLocalTime().Date == result.EndAt.Value.ToLocalTime().Date)
                        {
                            tempBookings.Add(result.StartAt.Value.ToLocalTime().Date);
                        }
                        else
                        {
                            for (DateTime i = result.StartAt.Value.ToLocalTime().Date; i <= result.EndAt.Value.ToLocalTime().Date; i = i.AddDays(1))
                            {
                                tempBookings.Add(i);
                            }
                        }
                    }

                    page++;
                    if (results.Count < per_page)
                    {
                        hasItemsLeft = false;
                    }
                }

                // The dates are published in one assignment after all pages. If the load fails
                // part way, MonthEventDates keeps its previous value while MonthBookings holds
                // whatever was read.
                MonthEventDates = tempBookings;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void OnConsumerTapped()
        {
            try
            {
                // The application's root page is replaced by a new AppShellView, leaving this
                // page's navigation stack behind.
                var shell = new AppShellView();
                Application.Current.MainPage = shell;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void OnAddNewBookingTapped()
        {
            try
            {
                // Chooses the booking item for a new booking and opens NewBookingViewModel in pro
                // mode. With one item it is taken without asking; otherwise an action sheet lists
                // the item names and the reply is matched back by name. The first of two items
                // with the same name wins, and a cancel reply that matches no name ends the
                // method.
                if (IsBusy == true || CurrentTenantOutlet == null || CurrentTenantOutlet.BookingItems == null)
                    return;

                // This would be used to build our rate selections;
                BookingItem selectedBookingItem = null;

                if (CurrentTenantOutlet.BookingItems.Count == 1)
                {
                    selectedBookingItem = CurrentTenantOutlet.BookingItems[0];
                }
                else
                {
                    string[] rValues = CurrentTenantOutlet.BookingItems.Select(x => x.Name).ToArray();
                    var result = await CoreMessageDialog.ActionSheetAsync("", Translator.Translate("Cancel"),
                                                                        null, rValues);
                    if (result != null && result.Length > 0)
                    {
                        selectedBookingItem = CurrentTenantOutlet.BookingItems.Where(x => x.Name == result).FirstOrDefault();
                    }
                }

                if (selectedBookingItem == null)
                    return;

                // Pass the selected booking item
                var parameter = new NewBookingViewModelParameter()
                {
                    SelectedBookingItem = selectedBookingItem,
                    Outlet = CurrentTenantOutlet,
                    SimilarBookingItems = CurrentTenantOutlet.BookingItems,
                    IsPro = true
                };
                await this.NavigateToAsync<NewBookingViewModel>(parameter);

                selectedBookingItem = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void InsertOrUpdateBooking(Booking booking)
        {
            // This is the grouped form of the agenda: each BookingGroup holds the bookings of one
            // local start date, groups stay in ascending date order, and bookings inside a group
            // stay in StartAt order. An existing copy with the same GUID is taken out first, along
            // with its group once empty, so a changed start date moves the booking.
            try
            {
                // Check if we are updating an existing record
                var existingBooking = AgendaBookings.Where(x => x.GUID == booking.GUID).FirstOrDefault();
                if (existingBooking != null)
                {
                    // Update our booking gruop
                    var oldDate = existingBooking.StartAt.Value.ToLocalTime().Date;
                    // The old group is looked up by the stored booking's local start date and must
                    // exist, since Remove is called on it directly.
                    var tempGroup = BookingGroups.Where(x => x.Date == oldDate).FirstOrDefault();
                    tempGroup.Remove(existingBooking);

                    if (tempGroup.Count == 0)
                    {
                        BookingGroups.Remove(tempGroup);
                    }

                    // Pre-remove the existing booking
                    AgendaBookings.Remove(existingBooking);
                }

                // Get Our new Item's date
                var date = booking.StartAt.Value.ToLocalTime().Date;

                // Check if we already have a groupDate for this period
                var group = BookingGroups.Where(x => x.Date == date).FirstOrDefault();
                if (group == null)
                {
                    // Create our new group;
                    group = new BookingGroup(date, new List<Booking>());

                    // If we need to add a new group, add it so that the groups are correctly ordered by date;
                    var temp = BookingGroups.Where(x => x.Date > date).OrderBy(x => x.Date).FirstOrDefault();
                    if (temp == null)
                        BookingGroups.Add(group);
                    else
                    {
                        var index = BookingGroups.IndexOf(temp);
                        BookingGroups.Insert(index, group);
                    }
                }

                // Now check if we have any items next;
                var nextBooking = group.Where(x => x.StartAt > booking.StartAt).FirstOrDefault();
                // The booking goes before the first one that starts strictly later, so bookings
                // with equal start times stay in the order they were added.
                if (nextBooking == null)
                {
                    group.Add(booking);
                }
                else
                {
                    var index = group.IndexOf(nextBooking);
                    group.Insert(index, booking);
                }

                // Atlast, add our booking to our agenda bookings;
                AgendaBookings.AddOrReplace(booking);
            }
            catch (Exception ex)
            {
                // Errors are logged and thrown again for the caller to handle.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Inserts/Updates an agenda item.
        /// </summary>
        /// <param name="booking">Booking.</param>
        /// <param name="isArrival">If set to <c>true</c> is arrival.</param>
        private void InsertOrUpdateBooking_V2(Booking booking, bool isArrival)
        {
            // Each booking appears as an arrival entry under its local start date and, when it
            // spans days, as a departure entry under its local end date, all in one flat
            // AgendaItems list where each date header comes before its entries. An existing entry
            // for the same booking and role is removed first, so calling this again after the
            // dates change moves the entry. Both StartAt and EndAt must have values.
            try
            {
                // Get Our new Item's date(s)
                var startDate = booking.StartAt.Value.ToLocalTime().Date;
                var endDate = booking.EndAt.Value.ToLocalTime().Date;

                var date = startDate;
                // If we're an arrival, we need to insert it in the start date (agendaItem)
                if (!isArrival)
                {
                    date = endDate;
                }

                #region -- Existing AgendaItem --

                // Check if we are updating an existing agendaItem;
                // This is only required as we have two booking items for each actual booking, since
                // we have both an 'arrival' and a 'departure' booking
                var existingAgendaItem = AgendaItems.Where(x => 
                                            !x.IsGroup &&
                                            x.Booking.GUID == booking.GUID &&
                                            x.IsArrival == isArrival).FirstOrDefault();

                // Removing the old entry before inserting keeps one entry per booking and role.
                // Its header goes too when no entries are left for that date, and removing a
                // header that was not found leaves the list unchanged.
                if (existingAgendaItem != null)
                {
                    // Update our booking gruop (the arrival's or the departure's date)
                    var oldDate = existingAgendaItem.GroupDate;
                    var tempGroup = AgendaItems.Where(x => x.IsGroup && x.GroupDate == oldDate).FirstOrDefault();

                    // Remove this agenda item
                    AgendaItems.Remove(existingAgendaItem);

                    // Remove the group, if we've removed our only item for this group;
                    if (!AgendaItems.Any(x => !x.IsGroup && x.GroupDate == existingAgendaItem.GroupDate))
                    {
                        AgendaItems.Remove(tempGroup);
                    }

                    // Pre-remove the existing booking
                    AgendaBookings.Remove(existingAgendaItem.Booking);
                }
                #endregion

                #region -- New AgendaItem --

                // Check if we already have a groupDate for this period
                var group = AgendaItems.Where(x => x.IsGroup && x.GroupDate == date).FirstOrDefault();
                // A new header goes before the first header with a later date, or at the end. For
                // example, with headers D1 and D3, a booking on D2 gets a header inserted just
                // before D3.
                if (group == null)
                {
                    // Create our new group/date (this is our header for this date);
                    group = new AgendaItem(date);

                    // If we need to add a new group, add it so that the groups are correctly ordered by date;
                    var temp = AgendaItems.Where(x => x.IsGroup && x.GroupDate > date).OrderBy(x => x.GroupDate).FirstOrDefault();
                    if (temp == null)
                        AgendaItems.Add(group);
                    else
                    {
                        var index = AgendaItems.IndexOf(temp);
                        AgendaItems.Insert(index, group);
                    }
                }

                // Now check if we have any items next;
                var nextItem = AgendaItems.Where(x =>
                                            !x.IsGroup &&
                                            x.GroupDate == date &&
                                            x.Booking.StartAt > booking.StartAt
                                            ).FirstOrDefault();

                // With no entry that starts later, the new one goes just before the next day's
                // header, which is the end of its own day. This search takes the first later
                // header in list order, so it depends on the headers already being in date order.
                // Continuing the example, the D2 entry lands before the D3 header, right after the
                // D2 header.
                if (nextItem == null)
                {
                    // Find us the next appropriate date group;
                    // (i.e. If we don't have an appropriate booking time, but we do have
                    // a group above a certain date - the up coming booking - add this after)
                    //
                    // This makes sure that any arrivals move to the end of that day
                    // (i.e. before the next group date, and are last);
                    var agendaItemGroup = AgendaItems.Where(x => x.IsGroup && x.GroupDate > date).FirstOrDefault();
                    if (agendaItemGroup == null)
                    {
                        AgendaItems.Add(new AgendaItem(booking, isArrival));
                    }
                    else
                    {
                        var index = AgendaItems.IndexOf(agendaItemGroup);
                        AgendaItems.Insert(index, new AgendaItem(booking, isArrival));
                    }
                }
                else
                {
                    // Otherwise the entry goes before the first entry on the same date that starts
                    // later, so equal start times fall after existing entries.
                    var index = AgendaItems.IndexOf(nextItem);
                    AgendaItems.Insert(index, new AgendaItem(booking, isArrival));
                }

                // Check if we've got a multi-day booking;
                if (startDate != endDate)
                {
                    // Is arrival & we're booking for more than 1 day, get a departure event;
                    if (isArrival)
                    {
                        // The departure pass calls back with isArrival false and does not call
                        // itself again, so one arrival call adds at most one departure.
                        InsertOrUpdateBooking_V2(booking, false);
                    }
                }
                else if (isArrival)
                {
                    // A booking now ending on its start day keeps no departure (and no header left empty)
                    var departure = AgendaItems.Where(x => !x.IsGroup && x.Booking.GUID == booking.GUID && !x.IsArrival).FirstOrDefault();
                    // A booking changed to end on its start day drops its old departure entry, and
                    // also that day's header if nothing else remains under it.
                    if (departure != null)
                    {
                        AgendaItems.Remove(departure);
                        if (!AgendaItems.Any(x => !x.IsGroup && x.GroupDate == departure.GroupDate))
                        {
                            AgendaItems.Remove(AgendaItems.Where(x => x.IsGroup && x.GroupDate == departure.GroupDate).FirstOrDefault());
                        }
                    }
                }

                // Atlast, add our booking to our agenda bookings
                if(isArrival)
                    AgendaBookings.AddOrReplace(booking);
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are logged and thrown again. The direct callers in this class wrap the
                // call in a catch that passes the error to ExceptionHandler.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private void SetCalendarView(CalendarView calendarView)
        {
            // The selection panel is hidden before the switch, so choosing a view always closes
            // it. The view setter then raises the change notifications and
            // OnCurrentCalendarViewChanged.
            try
            {
                IsCalendarViewSelectionVisible = false;

                CurrentCalendarView = calendarView;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Refreshes the current calendar
        /// </summary>
        private async void RefreshCalendarData()
        {
            // This is async void, so callers carry on at once. The agenda is always reloaded from
            // page 1, and the day and month loaders rebuild their own data each time; a view
            // outside the three cases loads nothing.
            try
            {
                switch (CurrentCalendarView)
                {
                    case CalendarView.Agenda:
                        await LoadAgendaCalendar(true);
                        break;
                    case CalendarView.CalendarDay:
                        await LoadDayCalendar();
                        break;
                    case CalendarView.CalendarMonth:
                        await LoadMonthCalendar();
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void OnCalendarDateChanged(DateTime? newDate)
        {
            try
            {
                // Only the day and month views reload when the date changes; the agenda keeps its
                // data. The month load queries the same MinimumDate to MaximumDate range whatever
                // date is chosen.
                SelectedDate = newDate;

                if (CurrentCalendarView == CalendarView.CalendarDay)
                {
                    await LoadDayCalendar();
                }
                else if (CurrentCalendarView == CalendarView.CalendarMonth)
                {
                    await LoadMonthCalendar();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Sets the horizontal calendar to focus on today
        /// </summary>
        private void OnFocusToday()
        {
            try
            {
                // SelectedDate changes here without a reload. The DateTime passed to the event is
                // converted to a DateTimeOffset using the local offset.
                SelectedDate = DateTime.Now.Date;

                // Move focus to Mini horizontal calendar List to focus on today
                if (OnHorizontalCalendarScrollToDateRequested != null)
                    OnHorizontalCalendarScrollToDateRequested(this, DateTime.Now.Date);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Called when the settings button is tapped
        /// </summary>
        private async void OnSettingsTapped()
        {
            // The IsBusy guard, with its reset in finally, stops a double tap from starting a
            // second navigation while the first is still running.
            if (IsBusy == true)
                return;

            try
            {
                IsBusy = true;
                await this.NavigateToAsync<SettingsViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Called when a booking is selected
        /// </summary>
        private async void BookingSelected(Booking param)
        {
            // A tap is ignored when the booking is null or the view model is busy. IsBusy is reset
            // in finally even when navigation fails.
            if (IsBusy == true || param == null)
                return;

            try
            {
                IsBusy = true;

                var parameter = new BookingDetailViewModelParameter()
                {
                    Booking = param,
                    IsPro = true
                };

                await this.NavigateToAsync<BookingDetailViewModel>(parameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnShowFlyout()
        {
            try
            {
                // Only a shell host can open its flyout; without a shell the call does nothing.
                var shell = NavigationService.GetShell();
                if (shell != null)
                    shell.FlyoutIsPresented = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void OnMonthCalendarButtonTapped(CustomCalendarButton param)
        {
            try
            {
                // Finds month bookings whose local start-to-end date range contains the tapped
                // date, inclusive at both ends. For example, a booking from day 4 to day 6 matches
                // taps on days 4, 5 and 6.
                var results = MonthBookings.Where(x => x.StartAt.Value.ToLocalTime().Date <= param.Date && param.Date <= x.EndAt.Value.ToLocalTime().Date).ToList();
                Booking selectedBooking = null;
                if (results != null && results.Count != 0)
                {
                    if (results.Count == 1)
                    {
                        selectedBooking = results[0];
                    }
                    else
                    {

                        // With several matches, each sheet label is the start time in H:mm form
                        // plus the contact name, and the reply is matched by rebuilding the same
                        // label. Two bookings with the same time and name resolve to the first.
                        string[] rValues = results.Select(x => x.StartAt.Value.ToLocalTime().ToString("H:mm") + ": " + x.ContactName).ToArray();
                        var selectedAction = await CoreMessageDialog.ActionSheetAsync("", "", "", rValues);
                        if (selectedAction != null && selectedAction != null)
                        {
                            selectedBooking = results.Where(x => x.StartAt.Value.ToLocalTime().ToString("H:mm") + ": " + x.ContactName == selectedAction).FirstOrDefault();
                        }
                    }
                    if (selectedBooking != null)
                    {
                        try
                        {
                            IsLoading = true;
                            // The month list holds only four fields, so the full record is fetched
                            // by GUID before the detail page opens. IsLoading is cleared before
                            // navigating, and again in finally in case the fetch fails or returns
                            // null.
                            var booking = await ViewModelLocator.Resolve<IBookingService>().GetRecord(selectedBooking.GUID);
                            if (booking != null)
                            {
                                IsLoading = false;
                                await this.NavigateToAsync<BookingDetailViewModel>(
                                    new BookingDetailViewModelParameter()
                                    {
                                        IsPro = true,
                                        Booking = booking,
                                    });
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                        }
                        finally
                        {
                            IsLoading = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void OnBookingItemSelected(BookingItem item)
        {
            try
            {
                // Tapping the selected item clears the filter. Tapping another item clears every
                // flag and selects only that one, which keeps at most one item selected.
                if(item.IsSelected == true)
                {
                    item.IsSelected = false;
                }
                else
                {
                    foreach (var itm in CurrentTenantOutlet.BookingItems)
                    {
                        itm.IsSelected = false;
                    }
                    item.IsSelected = true;
                }

                // Update the display helper
                OnPropertyChanged(nameof(SelectedBookingItem));

                // The current view reloads with the new filter, which every loader reads through
                // SelectedBookingItem.
                RefreshCalendarData();

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion
    }
}
