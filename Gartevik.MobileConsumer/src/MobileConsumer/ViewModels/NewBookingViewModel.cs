/*
 * Drives a booking screen in a Xamarin.Forms app. A customer or staff user ("pro") picks a
 * bookable item, then a time, night range or event, and moves on to a confirmation popup.
 * InitializeAsync fills the list of similar items and sets BookingItem. Its setter computes the
 * calendar window, resets the selection and, through OnBookingItemChanged, calls PopulateSlots,
 * which loads hourly slots, daily availability or events, depending on the item's duration
 * pattern. Taps on slots, month days or events change the selection. The SelectedBookingSlots
 * setter then writes dates into Booking, recomputes the price and calls RefreshCanBook. CanBook
 * gates SaveBooking, which opens the next popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;
using Xamarin.Forms;
using XamForms.Controls;
using SystemDurationPattern = Gartevik.Shared.Enumerations.SystemDurationPattern;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class NewBookingViewModel : ViewModelBase
    {
        /// <summary>
        /// Slot lookups for the current item: hourly slots for one date and daily availability for
        /// the nightly patterns.
        /// </summary>
        readonly IBookingSlotService BookingSlotService;
        /// <summary>
        /// Booking service injected through the constructor.
        /// </summary>
        readonly IBookingService BookingService;

        /// <summary>
        /// Backing field for BookingItem; always assign through the property so the calendar
        /// window, selection and slots are rebuilt.
        /// </summary>
        BookingItem _bookingItem;
        /// <summary>
        /// Outlet whose UtcOffset is used when the booking's item is set and when searching member
        /// prices and event dates. It must be set before those searches run, because
        /// LoadConsumerMemberPrices and LoadEventDatesDisabled read Outlet.UtcOffset.
        /// </summary>
        public TenantOutlet Outlet
        {
            get { return _outlet; }
            set
            {
                _outlet = value;
                OnPropertyChanged(nameof(Outlet));
            }
        }

        DateTime? _selectedDate;
        ICollection<SpecialDate> _attendances;
        ObservableCollection<BookingSlot> _bookingSlots;
        bool _isLoadingBookingSlots;
        DateTime? _minimumDate;
        DateTime? _maximumDate;
        ObservableCollection<BookingItem> _similarBookingItems;
        TenantOutlet _outlet;
        Booking _booking;
        List<BookingSlot> _selectedBookingSlots;
        CalendarView _calendarType;
        /// <summary>
        /// Dates that PopulateSlots finds unavailable for nightly items; OnMonthDateTapped refuses
        /// any range that contains one of them.
        /// </summary>
        List<DateTime> _eventDates;
        bool _isPro;
        bool _isEditing;
        List<DateTime> _selectedDates;
        bool _isAdditionalContactDetailsExpanded;
        ObservableCollection<Event> _events;
        Event _selectedEvent;
        bool _canBook;
        /// <summary>
        /// Month-view days with no active event for the current item, computed by
        /// LoadEventDatesDisabled.
        /// </summary>
        List<DateTime> _sessionDisabledDates;
        List<CustomCalendarButton> _calendarButtons;
        /// <summary>
        /// Backing field of RefreshCalendarDayNotRequired, despite the different name.
        /// </summary>
        bool _refreshCalendarButtonsNotRequired;

        /// <summary>
        /// Current bookable item; assigning it recomputes the selectable date window and resets
        /// every selection made for the previous item.
        /// </summary>
        public BookingItem BookingItem
        {
            get { return _bookingItem; }
            set
            {
                // Both limits go to null first, so bound controls see a change even when the new
                // limits equal the old ones.
                MinimumDate = null;
                MaximumDate = null;
                MinimumDate = DateTime.Now.Date;
                if (value.CalendarVisibilityInMonths.HasValue)
                {
                    // With N months of visibility from the 15th, AddMonths lands on the 15th N
                    // months ahead. Subtracting that day number (15) steps back to the last day of
                    // the previous month, so the window ends at the end of month N-1 counted from
                    // now.
                    MaximumDate = MinimumDate.Value.AddMonths(value.CalendarVisibilityInMonths.Value);
                    MaximumDate = MaximumDate.Value.AddDays(-MaximumDate.Value.Date.Day);
                }
                else if (value.CalendarVisibilityInWeeks.HasValue)
                {
                    MaximumDate = MinimumDate.Value.AddDays(value.CalendarVisibilityInWeeks.Value * 7);
                    // Weeks: the day count is weeks times 7. Subtracting DayOfWeek (Sunday = 0)
                    // moves back to the Sunday on or before it; two weeks from a Wednesday land on
                    // a Wednesday (3), minus 3 days gives the Sunday before.
                    MaximumDate = MaximumDate.Value.AddDays(-(int)MaximumDate.Value.DayOfWeek);
                }
                else if (value.CalendarVisibilityInDays.HasValue)
                {
                    MaximumDate = MinimumDate.Value.AddDays(value.CalendarVisibilityInDays.Value);
                }
                else
                {
                    // No visibility setting at all falls back to a two-month window from today.
                    MaximumDate = DateTime.Now.Date.AddMonths(2);
                }

                RefreshCalendarDayNotRequired = false;
                // The field is stored before OnBookingItemChanged runs, because that method and
                // PopulateSlots read BookingItem.
                _bookingItem = value;
                OnPropertyChanged(nameof(BookingItem));
                OnBookingItemChanged();
                OnPropertyChanged(nameof(HasPreviousBookingItem));
                OnPropertyChanged(nameof(HasNextBookingItem));

                // Booking takes the new item together with the outlet offset (null when no outlet
                // is set) before the selection is cleared and prices are searched.
                Booking.SetBookingItem(value, Outlet?.UtcOffset);
                SelectedBookingSlots = new List<BookingSlot>();
                SelectedEvent = null;

                // Not awaited: member prices arrive later, and RefreshBookingPrice uses whatever
                // list is present at that time.
                LoadConsumerMemberPrices();

                // Only event items need the disabled-day list; other patterns leave
                // SessionDisabledDates as it is.
                switch (value.BookingDurationPattern)
                {
                    case SystemDurationPattern.EventTimeslot:
                        LoadEventDatesDisabled();
                        break;
                }
            }
        }

        /// <summary>
        /// The getter creates and assigns an empty Booking on first read, so callers never see null
        /// here.
        /// </summary>
        public Booking Booking
        {
            get
            {
                if (_booking == null)
                {
                    Booking = new Booking();
                }
                return _booking;
            }
            set
            {                
                _booking = value;
                OnPropertyChanged(nameof(Booking));                
            }
        }

        public ObservableCollection<BookingItem> SimilarBookingItems
        {
            get { return _similarBookingItems; }
            set
            {
                _similarBookingItems = value;                
                OnPropertyChanged(nameof(SimilarBookingItems));
            }
        }

        /// <summary>
        /// Lazily created so the view can bind before any slots load. Assigning a new collection
        /// empties the current selection list in place and clears SelectedEvent.
        /// </summary>
        public ObservableCollection<BookingSlot> BookingSlots
        {
            get { return _bookingSlots ?? (_bookingSlots = new ObservableCollection<BookingSlot>()); }
            set
            {
                _bookingSlots = value;                
                OnPropertyChanged(nameof(BookingSlots));
                // Clear acts on the existing list object and does not run the SelectedBookingSlots
                // setter.
                SelectedBookingSlots.Clear();
                SelectedEvent = null;
            }
        }

        /// <summary>
        /// Selected slots in time or date order. Assigning them is what pushes the selection into
        /// Booking's dates, the price and CanBook. Every tap handler ends by reassigning this
        /// property from the slots flagged IsSelected.
        /// </summary>
        public List<BookingSlot> SelectedBookingSlots
        {
            get { return _selectedBookingSlots ?? (_selectedBookingSlots = new List<BookingSlot>()); }
            set
            {
                try
                {
                    _selectedBookingSlots = value;

                    DateTime? startDate = null;
                    DateTime? endDate = null;
                    TimeSpan? startTime = null;
                    TimeSpan? endTime = null;
                    int? occurrencePriceTypeID = null;

                    if (value != null && value.Count > 0)
                    {
                        // Hourly: both dates are SelectedDate, the start time comes from the first
                        // slot and the end time from the last. Slots 10:00-10:30 and 10:30-11:00
                        // give 10:00 to 11:00.
                        if (BookingItem.BookingDurationPattern == SystemDurationPattern.HourlyTimeslots)
                        {
                            startDate = SelectedDate;
                            endDate = SelectedDate;
                            startTime = value.FirstOrDefault().StartTime.Value;
                            endTime = value.LastOrDefault()?.EndTime.Value;

                            // For per-occurrence pricing, the first slot's price type decides
                            // which member price RefreshBookingPrice may pick.
                            if (BookingItem.IsPricedPerOccurrence)
                            {
                                occurrencePriceTypeID = value.FirstOrDefault().OccurrencePriceTypeID;
                            }
                        }
                        else if (BookingItem.BookingDurationPattern == SystemDurationPattern.NightlyRange
                            || BookingItem.BookingDurationPattern == SystemDurationPattern.NightlyDates)
                        {
                            // Nightly patterns use only dates: the first and last selected slot's
                            // Date become the start and end.
                            startDate = value.FirstOrDefault().Date.Value;
                            endDate = value.LastOrDefault().Date.Value;
                        }
                    }

                    // In month view the highlighted days mirror the selected slots' dates,
                    // including when the list is empty. It runs for a null list too, and then
                    // throws and ends in the catch below.
                    if (CalendarType == CalendarView.Month)
                    {
                        SelectedDates = value.Select(x => x.Date.Value).ToList();
                    }

                    // All four values stay null when the selection is empty, which clears the
                    // booking's period.
                    Booking.SetDates(startDate, endDate, startTime, endTime);

                    RefreshBookingPrice(occurrencePriceTypeID);

                    // RefreshCanBook returns true only when CanBook actually changed.
                    var refreshed = RefreshCanBook();

                    // The scroll request fires only when the screen has just become bookable and
                    // there is a first slot to scroll to.
                    if (CanBook && refreshed && value != null && value.Count > 0)
                    {
                        RequestScrollToBookingSlot?.Invoke(this, value[0]);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Built fresh from the first selected slot, and only for per-occurrence priced items. A
        /// slot without a price type gives ID 0; no selection, or any other item, gives null.
        /// </summary>
        public OccurrencePriceType OccurrencePriceType
        {
            get
            {
                if (BookingItem?.IsPricedPerOccurrence ?? false)
                {
                    var selectedSlot = SelectedBookingSlots?.FirstOrDefault();
                    if (selectedSlot != null)
                    {
                        return new OccurrencePriceType
                        {
                            ID = selectedSlot.OccurrencePriceTypeID.GetValueOrDefault(0),
                            Name = selectedSlot.OccurrencePriceType_Name,
                            Color = selectedSlot.OccurrencePriceType_Color,
                        };
                    }
                }
                return null;
            }
        }

        public ObservableCollection<Event> Events
        {
            get { return _events; }
            set
            {
                _events = value;
                OnPropertyChanged(nameof(Events));
            }
        }

        /// <summary>
        /// Selected event. For event-timeslot items, setting it copies the event's name and times
        /// into Booking, and null clears them.
        /// </summary>
        public Event SelectedEvent
        {
            get { return _selectedEvent; }
            set
            {
                _selectedEvent = value;
                OnPropertyChanged(nameof(SelectedEvent));

                switch (BookingItem.BookingDurationPattern)
                {
                    case SystemDurationPattern.EventTimeslot:
                        if (value != null)
                        {
                            Booking.BookingItem_Name = value.Name;
                            Booking.StartAt = value.StartAt;
                            Booking.EndAt = value.EndAt;
                            Booking.HasTimeSlot = true;
                        }
                        else
                        {
                            // Clearing uses an empty name and null times, so RefreshCanBook, which
                            // checks SelectedEvent, sees no event selection.
                            Booking.BookingItem_Name = "";
                            Booking.StartAt = null;
                            Booking.EndAt = null;
                            Booking.HasTimeSlot = false;
                        }
                        break;
                }                

                RefreshCanBook();
            }
        }

        /// <summary>
        /// Raised by the SelectedBookingSlots setter with the first selected slot, so the page can
        /// scroll it into view.
        /// </summary>
        public event EventHandler<BookingSlot> RequestScrollToBookingSlot;

        /// <summary>
        /// Also raises DisplaySelectedDate, since that text is derived from this value.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;                
                OnPropertyChanged(nameof(SelectedDate));
                OnPropertyChanged(nameof(DisplaySelectedDate));
            }
        }

        /// <summary>
        /// Shows the translated word for "Today" when the date is today's date. Other dates use the
        /// pattern day-name, two-digit day, month-abbreviation and four-digit year, formatted in
        /// the current culture. With no date it shows an empty string.
        /// </summary>
        public string DisplaySelectedDate
        {
            get
            {
                if (SelectedDate != null)
                {
                    if (SelectedDate == DateTime.Now.Date)
                    {
                        return Translator.Translate("Today");
                    }
                    else
                    {
                        return SelectedDate.Value.Date.ToString("ddd dd MMM yyyy");
                    }
                }
                return "";
            }
        }

        public ICollection<SpecialDate> Attendances
        {
            get { return _attendances; }
            set
            {
                _attendances = value;
                OnPropertyChanged(nameof(Attendances));
            }
        }

        public bool IsLoadingBookingSlots
        {
            get { return _isLoadingBookingSlots; }
            set
            {
                _isLoadingBookingSlots = value;
                OnPropertyChanged(nameof(IsLoadingBookingSlots));
            }
        }

        public bool CanBook
        {
            get { return _canBook; }
            set
            {
                _canBook = value;
                OnPropertyChanged(nameof(CanBook));
            }
        }

        /// <summary>
        /// Returns true if CanBook updated
        /// </summary>
        public bool RefreshCanBook()
        {
            try
            {
                var canBook = _canBook;
                var canBookTemp = false;

                if (BookingItem == null)
                {
                    canBookTemp = false;
                }

                switch (BookingItem.BookingDurationPattern)
                {
                    case SystemDurationPattern.HourlyTimeslots:
                        canBookTemp = (SelectedBookingSlots != null && SelectedBookingSlots.Count > 0);
                        break;
                    case SystemDurationPattern.NightlyRange:
                    case SystemDurationPattern.NightlyDates:
                        if (Booking.StartAt != null)
                        {
                            if (Booking.EndAt != null)
                            {
                                canBookTemp = true;
                            }
                        }
                        break;
                    case SystemDurationPattern.EventTimeslot:
                        canBookTemp = SelectedEvent != null;
                        break;
                }

                // Assigned even when unchanged, so CanBook always raises PropertyChanged here.
                CanBook = canBookTemp;

                var updated = (canBookTemp != canBook);
                // Pages with a non-List calendar get a "ShowHideBookingSummary" message only on a
                // change, so the summary is toggled once per transition.
                if (updated
                    && BookingItem.SystemCalendarType != SystemCalendarType.List)
                {
                    MessagingCenter.Send(this, "ShowHideBookingSummary");
                }

                return updated;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public DateTime? MinimumDate
        {
            get { return _minimumDate; }
            set
            {
                _minimumDate = value;
                OnPropertyChanged(nameof(MinimumDate));
            }
        }

        public DateTime? MaximumDate
        {
            get { return _maximumDate; }
            set
            {
                _maximumDate = value;
                OnPropertyChanged(nameof(MaximumDate));
            }
        }

        /// <summary>
        /// True when the current item is not first in SimilarBookingItems. Any exception while
        /// checking, such as a null list, gives false.
        /// </summary>
        public bool HasPreviousBookingItem
        {
            get
            {
                try
                {
                    if (SimilarBookingItems.IndexOf(BookingItem) > 0)
                    {
                        return true;
                    }
                }
                catch
                {
                }
                return false;
            }
        }

        /// <summary>
        /// True when the current item's index is below the last index. Like the previous property,
        /// it returns false if the check throws.
        /// </summary>
        public bool HasNextBookingItem
        {
            get
            {
                try
                {
                    if (SimilarBookingItems.IndexOf(BookingItem) < (SimilarBookingItems.Count - 1))
                    {
                        return true;
                    }
                }
                catch
                {
                }
                return false;
            }
        }

        /// <summary>
        /// Setting these dates re-runs RefreshCanBook, because PopulateSlots assigns them after
        /// loading nightly availability.
        /// </summary>
        public List<DateTime> EventDates
        {
            get { return _eventDates; }
            set
            {
                _eventDates = value;
                OnPropertyChanged(nameof(EventDates));

                RefreshCanBook();
            }
        }

        public List<DateTime> SelectedDates
        {
            get { return _selectedDates; }
            set
            {
                _selectedDates = value;
                OnPropertyChanged(nameof(SelectedDates));
            }
        }        

        public List<DateTime> SessionDisabledDates
        {
            get { return _sessionDisabledDates; }
            set
            {
                _sessionDisabledDates = value;
                OnPropertyChanged(nameof(SessionDisabledDates));
            }
        }

        public List<CustomCalendarButton> CalendarButtons
        {
            get { return _calendarButtons; }
            set
            {
                _calendarButtons = value;
                OnPropertyChanged(nameof(CalendarButtons));
            }
        }

        public bool RefreshCalendarDayNotRequired
        {
            get { return _refreshCalendarButtonsNotRequired; }
            set
            {
                _refreshCalendarButtonsNotRequired = value;
                OnPropertyChanged(nameof(RefreshCalendarDayNotRequired));
            }
        }

        /// <summary>
        /// Guard read by OnBookingItemChanged. While it is false, changes to BookingItem do not
        /// mark items as selected or load slots.
        /// </summary>
        public bool IsSimilarBookingItemsInitialized { get; set; }

        public CalendarView CalendarType
        {
            get { return _calendarType; }
            set
            {
                _calendarType = value;
                OnPropertyChanged(nameof(CalendarType));
            }
        }

        public bool IsPro
        {
            get { return _isPro; }
            set
            {
                _isPro = value;
                OnPropertyChanged(nameof(IsPro));
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                OnPropertyChanged(nameof(IsEditing));
            }
        }

        public bool IsGartevikApp => App.IsGartevikApp;

        /// <summary>
        /// Start time carried in from navigation. PopulateSlots uses it once to auto-select the
        /// matching hourly slot and then clears it.
        /// </summary>
        public TimeSpan? RequestedStartTime { get; set; }

        public bool IsAdditionalContactDetailsExpanded
        {
            get { return _isAdditionalContactDetailsExpanded; }
            set
            {
                _isAdditionalContactDetailsExpanded = value;
                OnPropertyChanged(nameof(IsAdditionalContactDetailsExpanded));
            }
        }

        /// <summary>
        /// Member-specific prices loaded by LoadConsumerMemberPrices and read by
        /// RefreshBookingPrice; null until loaded and reset on each load.
        /// </summary>
        public List<BookingItemConsumerMemberPrice> BookingItemConsumerMemberPrices { get; set; }

        /// <summary>
        /// Each command getter builds a new Command on every read, so the view binds whatever
        /// instance it reads at that time.
        /// </summary>
        public ICommand CommandDateChanged
        {
            get
            {
                return new Command<DateTime?>((DateTime? newDate) =>
                {
                    OnCalendarDateChanged(newDate);
                });
            }
        }

        public ICommand CommandHourCalendarSlotTapped
        {
            get
            {
                return new Command<BookingSlot>((BookingSlot param) =>
                {
                    OnHourCalendarSlotTapped(param);
                });
            }
        }

        public ICommand CommandBookNow
        {
            get
            {
                return new Command(() =>
                {
                    SaveBooking();
                });
            }
        }

        public ICommand CommandPreviousBookingItem
        {
            get
            {
                return new Command(() =>
                {
                    IncrementBookingItemIndex(-1);
                });
            }
        }

        public ICommand CommandNextBookingItem
        {
            get
            {
                return new Command(() =>
                {
                    IncrementBookingItemIndex(1);
                });
            }
        }

        public ICommand CommandNightPlus
        {
            get
            {
                return new Command(() =>
                {
                    IncrementNights(1);
                });
            }
        }

        public ICommand CommandNightMinus
        {
            get
            {
                return new Command(() =>
                {
                    IncrementNights(-1);
                });
            }
        }

        public ICommand CommandAdditionalContactDetailsTapped
        {
            get
            {
                return new Command(() =>
                {
                    IsAdditionalContactDetailsExpanded = !IsAdditionalContactDetailsExpanded;
                });
            }
        }

        public ICommand CommandMonthCalendarButtonTapped
        {
            get
            {
                return new Command<CustomCalendarButton>((CustomCalendarButton param) =>
                {
                    OnMonthDateTapped(param);
                });
            }
        }

        public ICommand CommandEventTapped
        {
            get
            {
                return new Command<Event>((Event param) =>
                {
                    OnEventTapped(param);
                });
            }
        }

        public ICommand CommandSelectedBookingItemChanged
        {
            get
            {
                return new Command(() =>
                {
                    OnBookingItemChanged();
                });
            }
        }

        /// <summary>
        /// Assigns the tapped item to BookingItem, which runs the full setter: new window, reset
        /// selection and slot reload.
        /// </summary>
        public ICommand CommandSelectedBookingItemChanged2
        {
            get
            {
                return new Command<BookingItem>((BookingItem param) =>
                {
                    BookingItem = param;
                });
            }
        }

        public ICommand CommandChangeCalendarType
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        // Toggles between hour and month views; any value other than Hour switches
                        // to Hour.
                        if (CalendarType == CalendarView.Hour)
                        {
                            CalendarType = CalendarView.Month;
                        }
                        else
                        {
                            CalendarType = CalendarView.Hour;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });
            }
        }

        public NewBookingViewModel(INavigationService navigationService, IBookingSlotService bookingSlotService, IBookingService bookingService) : base(navigationService)
        {
            BookingSlotService = bookingSlotService;
            BookingService = bookingService;
            // Starts with an empty booking, so bindings to Booking work before InitializeAsync
            // runs.
            Booking = new Booking();
        }

        /// <summary>
        /// Sets up the screen from a NewBookingViewModelParameter: outlet, edit or new mode,
        /// contact defaults, item list order, first item, calendar view and start date, then loads
        /// slots. An EventAttendance argument only reloads slots for the current item. Exceptions
        /// are logged and rethrown to the caller.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                if (navigationData is NewBookingViewModelParameter)
                {
                    NewBookingViewModelParameter parameter = (NewBookingViewModelParameter)navigationData;

                    Outlet = parameter.Outlet;
                    IsPro = parameter.IsPro;
                    IsEditing = false;

                    DateTime? defaultDate = null;

                    // Editing starts on the date of the existing booking's start in local time and
                    // works on the result of Clone instead of the passed booking instance.
                    if (parameter.UpdatingBooking != null)
                    {
                        IsEditing = true;
                        defaultDate = parameter.UpdatingBooking.StartAt.Value.LocalDateTime.Date;
                        Booking = (Booking)parameter.UpdatingBooking.Clone();
                    }
                    else
                    {
                        if (parameter.DefaultDate.HasValue)
                        {
                            defaultDate = parameter.DefaultDate.Value;
                        }
                        if (parameter.StartAt != null)
                        {
                            RequestedStartTime = parameter.StartAt.Value;
                        }
                        Booking = new Booking();
                        // Customer (non-pro) bookings are prefilled with the stored consumer's ID
                        // and contact details; pro users enter contact details themselves.
                        if (!IsPro)
                        {
                            Booking.ConsumerID = App.SettingsService.ConsumerID;
                            Booking.ContactName = App.SettingsService.Name;
                            Booking.ContactMobile = App.SettingsService.Mobile;
                            Booking.ContactEmail = App.SettingsService.Email;
                        }
                    }

                    var bookingItems = new List<BookingItem>();
                    if (parameter.SimilarBookingItems != null && parameter.SimilarBookingItems.Count > 0)
                    {
                        // ShowAllEvents puts a synthetic item with ID 0 at the front of the list
                        // and makes it the selection. It is event-timeslot based and uses the List
                        // calendar. It is inserted into the caller's own list. PopulateSlots loads
                        // hidden events for ID 0, and LoadEventDatesDisabled skips it.
                        if (parameter.ShowAllEvents)
                        {
                            var allItem = new BookingItem
                            {
                                ID = 0,
                                Name = "All Events",
                                BookingDurationPatternID = (int)SystemDurationPattern.EventTimeslot,
                                SystemCalendarTypeID = (int)SystemCalendarType.List
                            };

                            if (parameter.Category != null)
                            {
                                allItem.IconUrl = parameter.Category.IconUrl;
                                allItem.Description = parameter.Category.Description;
                            }

                            parameter.SimilarBookingItems.Insert(0, allItem);

                            parameter.SelectedBookingItem = parameter.SimilarBookingItems[0];
                        }

                        // Rotates the list so the selected item comes first while the order is
                        // kept. For A, B, C, D with C selected, the result is C, D, A, B. If the
                        // selected item is not found, IndexOf gives -1 and the loops index from
                        // -1.
                        int selectedIndex = 0;
                        if (parameter.SelectedBookingItem != null)
                        {
                            selectedIndex = parameter.SimilarBookingItems.IndexOf(parameter.SelectedBookingItem);
                        }
                        int count = parameter.SimilarBookingItems.Count;
                        for (int i = selectedIndex; i < count; i++)
                        {
                            bookingItems.Add(parameter.SimilarBookingItems[i]);
                        }
                        for (int i = 0; i < selectedIndex; i++)
                        {
                            bookingItems.Add(parameter.SimilarBookingItems[i]);
                        }
                    }
                    else
                    {
                        // Without similar items the list holds just the selected item, which may
                        // be null.
                        bookingItems.Add(parameter.SelectedBookingItem);
                    }

                    IsSimilarBookingItemsInitialized = false;
                    SimilarBookingItems = new ObservableCollection<BookingItem>(bookingItems);
                    // The flag is true before BookingItem is assigned, so the setter's
                    // OnBookingItemChanged call already marks the item and loads slots.
                    IsSimilarBookingItemsInitialized = true;

                    BookingItem = SimilarBookingItems[0];
                    // Calendar and List items open in hour view and default to today.
                    // Comprehensive items open in month view and keep a null date unless one was
                    // given.
                    switch (BookingItem.SystemCalendarType)
                    {
                        case SystemCalendarType.Calendar:
                        case SystemCalendarType.List:
                            {
                                CalendarType = CalendarView.Hour;

                                if (!defaultDate.HasValue)
                                {
                                    defaultDate = DateTime.Now.Date;
                                }

                                break;
                            }
                        case SystemCalendarType.Comprehensive:
                            {
                                CalendarType = CalendarView.Month;

                                break;
                            }
                    }

                    SelectedDate = defaultDate;
                                        

                    // Awaited here, so InitializeAsync finishes only after this slot load, and
                    // errors reach the catch below.
                    await PopulateSlots();
                }
                else if (navigationData is EventAttendance)
                {
                    // Not awaited: this branch goes on to base initialization without waiting for
                    // the load.
                    PopulateSlots();
                }

                await base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Handles date picks. The date is stored first, so DisplaySelectedDate updates even when
        /// no item is set. Only hour view reloads data for the new day; month view only records it.
        /// </summary>
        async void OnCalendarDateChanged(DateTime? newDate)
        {
            try
            {
                SelectedDate = newDate;

                if (BookingItem == null)
                {
                    return;
                }

                switch (CalendarType)
                {
                    case CalendarView.Hour:
                        {
                            await PopulateSlots();
                            break;
                        }
                    case CalendarView.Month:
                        {
                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads data for the current item according to its duration pattern. IsBusy and
        /// IsLoadingBookingSlots are reset in the finally block, including on the early returns for
        /// a missing date. Exceptions are logged and rethrown to the caller.
        /// </summary>
        async Task PopulateSlots()
        {
            if (BookingItem == null)
            {
                return;
            }

            try
            {
                IsBusy = true;

                switch (BookingItem.BookingDurationPattern)
                {
                    case SystemDurationPattern.HourlyTimeslots:
                        {
                            // Hourly and event loads need a date. Without one they return, and the
                            // finally block still clears the busy flags.
                            var date = SelectedDate;
                            if (date == null)
                            {
                                return;
                            }
                            IsLoadingBookingSlots = true;
                            // Old slots and the selection are cleared before the request, so stale
                            // slots are not shown or bookable while loading.
                            BookingSlots = new ObservableCollection<BookingSlot>();
                            SelectedBookingSlots = new List<BookingSlot>();

                            var result = await BookingSlotService.GetItemsLiveAsync_Hourly(BookingItem.ID, SelectedDate.Value.Date);
                            if (result != null)
                            {
                                BookingSlots = new ObservableCollection<BookingSlot>(result);
                                // The requested time is cleared whether or not a slot matches, so
                                // it applies only to the first load after navigation.
                                if (RequestedStartTime.HasValue)
                                {
                                    var bookingSlot = BookingSlots.Where(x => x.StartTime == RequestedStartTime.Value).FirstOrDefault();
                                    RequestedStartTime = null;
                                    if (bookingSlot != null)
                                    {
                                        // IsBusy is cleared before the tap, because
                                        // OnHourCalendarSlotTapped ignores taps while busy. The
                                        // early return skips the rest of the switch, but the
                                        // finally block still runs.
                                        IsBusy = false;
                                        OnHourCalendarSlotTapped(bookingSlot);
                                        return;
                                    }
                                }
                            }
                            break;
                        }
                    case SystemDurationPattern.NightlyRange:
                    case SystemDurationPattern.NightlyDates:
                        {
                            // Nightly availability ignores SelectedDate and loads the item's daily
                            // slots for the whole range the service returns.
                            var result = await BookingSlotService.GetItemsLiveAsync_Daily(BookingItem.ID, BookingItem.BookingDurationPattern);
                            if (result != null)
                            {                                
                                // Only dated, unavailable days are kept; these become the dates
                                // that block a month range.
                                EventDates = new List<DateTime>(result.Where(x => x.Date.HasValue && !x.IsAvailable).Select(x => x.Date.Value)).ToList();

                                BookingSlots = new ObservableCollection<BookingSlot>(result);
                            }
                            break;
                        }
                    case SystemDurationPattern.EventTimeslot:
                        {
                            var date = SelectedDate;
                            if (date == null)
                            {
                                return;
                            }
                            IsLoadingBookingSlots = true;
                            SelectedEvent = null;
                            Events = new ObservableCollection<Event>();

                            // The window runs from midnight of the selected day to midnight of the
                            // next day, both at the device's current UTC offset, not the outlet's.
                            DateTimeOffset fromDate = new DateTimeOffset(DateTime.SpecifyKind(SelectedDate.Value, DateTimeKind.Unspecified), DateTimeOffset.Now.Offset);
                            DateTimeOffset toDate = new DateTimeOffset(DateTime.SpecifyKind(SelectedDate.Value.AddDays(1), DateTimeKind.Unspecified), DateTimeOffset.Now.Offset);
                            // ID 0 is the synthetic "All Events" item, which also asks for hidden
                            // events.
                            bool loadHiddenEvents = BookingItem.ID == 0;
                            var result = await ViewModelLocator.Resolve<IEventService>().GetSlotsAsync(BookingItem.ID, fromDate, toDate, loadHiddenEvents);
                            if (result != null)
                            {
                                List<Event> events = new List<Event>();
                                // Events of the current item come first, then all others, each
                                // group sorted by start time.
                                events.AddRange(result.Where(x => x.BookingItemID == BookingItem.ID).OrderBy(x => x.StartAt));
                                events.AddRange(result.Where(x => !(x.BookingItemID == BookingItem.ID)).OrderBy(x => x.StartAt));
                                Events = new ObservableCollection<Event>(events);
                            }
                            break;
                        }                    
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
            finally
            {
                IsLoadingBookingSlots = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Moves through SimilarBookingItems with wrap-around. With 4 items, -1 from index 0 gives
        /// 3 and +1 from index 3 gives 0. With one item or none nothing happens. An item not found
        /// in the list has IndexOf -1, so +1 picks index 0.
        /// </summary>
        async void IncrementBookingItemIndex(int increment)
        {
            try
            {
                int total = SimilarBookingItems.Count;
                if (total > 1)
                {
                    int newIndex = SimilarBookingItems.IndexOf(BookingItem) + increment;
                    if (newIndex < 0)
                    {
                        newIndex = total - 1;
                    }
                    if (newIndex > (total - 1))
                    {
                        newIndex = 0;
                    }

                    BookingItem = SimilarBookingItems[newIndex];

                    // Reloads slots for the new item after the setter has already reset the
                    // selection.
                    await PopulateSlots();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Applies a tap on a slot in the hourly grid. It clears or extends the existing selection,
        /// adds slots until the minimum duration is met, optionally extends by the item's extension
        /// increment, and marks the next slot that can extend the booking. Taps while busy or on
        /// unavailable slots are ignored.
        /// </summary>
        async void OnHourCalendarSlotTapped(BookingSlot param)
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                if (!param.IsAvailable)
                {
                    return;
                }

                bool extension = false;

                var existingSelectedSlots = BookingSlots.Where(x => x.IsSelected).ToList();
                if (existingSelectedSlots.Count > 0)
                {
                    // Per-occurrence items never extend a selection: any new tap replaces it.
                    if (BookingItem.IsPricedPerOccurrence)
                    {
                        ClearAllSlots(existingSelectedSlots);
                    }
                    else
                    {
                        var lastSelectedSlot = existingSelectedSlots.LastOrDefault();
                        // The continuation point is the last selected slot's date, or SelectedDate
                        // if the slot has none, plus its end time for hourly items, or plus one
                        // day for nightly items.
                        var slotsStartDate = lastSelectedSlot.Date ?? SelectedDate.Value;

                        if (BookingItem.BookingDurationPattern == SystemDurationPattern.HourlyTimeslots)
                        {
                            slotsStartDate = slotsStartDate.Add(lastSelectedSlot.EndTime.Value);
                        }
                        else if (BookingItem.BookingDurationPattern == SystemDurationPattern.NightlyRange
                            || BookingItem.BookingDurationPattern == SystemDurationPattern.NightlyDates)
                        {
                            slotsStartDate = slotsStartDate.AddDays(1);
                        }

                        switch (BookingItem.BookingDurationPattern)
                        {
                            case SystemDurationPattern.HourlyTimeslots:
                                {
                                    // A tap on the slot that starts exactly where the selection
                                    // ends counts as an extension. Selecting 10:00-11:00 and
                                    // tapping 11:00-11:30 extends; tapping 12:00 starts over.
                                    if (param.StartTime == slotsStartDate.TimeOfDay)
                                {
                                    extension = true;

                                    if (!IsPro)
                                    {
                                        // Customers already at or above the maximum duration lose
                                        // their old selection. Extension stays true, so the tapped
                                        // slot and its extension range still get selected.
                                        if (existingSelectedSlots.Sum(x => x.DurationTime.TotalMinutes) >= BookingItem.MaximumDurationTime.TotalMinutes)
                                        {
                                            ClearAllSlots(existingSelectedSlots);
                                        }
                                    }
                                }
                                else
                                {
                                    ClearAllSlots(existingSelectedSlots);
                                }
                                break;
                                }                            
                            case SystemDurationPattern.NightlyRange:
                            case SystemDurationPattern.NightlyDates:
                                {
                                    ClearAllSlots(existingSelectedSlots);
                                    break;
                                }
                            default:
                                ClearAllSlots(existingSelectedSlots);
                                break;
                        }

                    }
                }

                // The tapped slot always starts the new set. Slots added below are appended after
                // it in grid order.
                var selectedBookingSlots = new List<BookingSlot>();
                selectedBookingSlots.Add(param);

                bool canSelect = true;
                // Rebuilt after clearing, so durations count only the slots still selected plus
                // the tapped one.
                existingSelectedSlots = BookingSlots.Where(x => x.IsSelected).ToList();
                double slotsDurationMinutes = existingSelectedSlots.Sum(x => x.DurationTime.TotalMinutes) + param.DurationTime.TotalMinutes;

                //Minimum duration check
                if (slotsDurationMinutes < BookingItem.MinimumDurationTime.TotalMinutes)
                {
                    // Adds the following available slots until the minimum is met. With 30-minute
                    // slots and a 60-minute minimum, a lone tap adds the next slot to reach 60.
                    // Hitting an unavailable slot or the end of the list blocks the whole tap.
                    int index = BookingSlots.IndexOf(param) + 1;
                    while (true)
                    {
                        if (slotsDurationMinutes >= BookingItem.MinimumDurationTime.TotalMinutes)
                            break;

                        if (index < BookingSlots.Count)
                        {
                            var bookingSlot = BookingSlots[index];
                            if (bookingSlot != null && bookingSlot.IsAvailable)
                            {
                                slotsDurationMinutes += bookingSlot.DurationTime.TotalMinutes;
                                index++;
                                selectedBookingSlots.Add(bookingSlot);
                            }
                            else
                            {
                                canSelect = false;
                                break;
                            }
                        }
                        else
                        {
                            canSelect = false;
                            break;
                        }
                    }
                }

                if (extension)
                {
                    // Without an extension increment the tap adds just the tapped slot.
                    TimeSpan extensionEndTime = param.EndTime.Value; //default 1 slot duration
                    if (BookingItem.BookingExtensionIncrement_Minutes.GetValueOrDefault(0) > 0)
                    {
                        // With a 60-minute increment and a tapped 10:00-10:30 slot, the target end
                        // is 11:00. Every slot after the tapped one up to the slot ending at 11:00
                        // must be available.
                        extensionEndTime = param.StartTime.Value.Add(TimeSpan.FromMinutes(BookingItem.BookingExtensionIncrement_Minutes.Value)); //BookingExtensionIncrement_Minutes
                    }
                    if (extensionEndTime > param.EndTime.Value) //any extension
                    {
                        var extensionEndSlot = BookingSlots.Where(x => x.EndTime == extensionEndTime).FirstOrDefault();
                        if (extensionEndSlot != null)
                        {
                            int start = BookingSlots.IndexOf(param) + 1;
                            int end = BookingSlots.IndexOf(extensionEndSlot);
                            for (int i = start; i <= end; i++)
                            {
                                var slot = BookingSlots[i];
                                if (slot != null && slot.IsAvailable)
                                {
                                    selectedBookingSlots.Add(slot);
                                    slotsDurationMinutes += slot.DurationTime.TotalMinutes;
                                }
                                else
                                {
                                    canSelect = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // No slot ends exactly at the target time, so the extension cannot be
                            // placed and nothing is selected.
                            canSelect = false;
                        }
                    }
                }                

                if (canSelect)
                {
                    // Only one slot at a time may show as extensible, so all flags are cleared
                    // before the new one is chosen.
                    BookingSlots.Where(x => x.IsExtensible).ToList().ForEach(x => x.IsExtensible = false);                    

                    foreach (var item in selectedBookingSlots)
                    {
                        item.IsSelected = true;
                        item.IsExtensible = false;
                    }

                    //Maximum duration check
                    if (slotsDurationMinutes < BookingItem.MaximumDurationTime.TotalMinutes)
                    {
                        //Check whether slot extension possible
                        int slotExtensionDurationMinutes = BookingItem.StartTimeIncrement_Minutes.GetValueOrDefault(0);
                        if (BookingItem.BookingExtensionIncrement_Minutes.GetValueOrDefault(0) > 0)
                        {
                            slotExtensionDurationMinutes = BookingItem.BookingExtensionIncrement_Minutes.GetValueOrDefault(0);
                        }

                        var lastSelectedSlot = selectedBookingSlots.LastOrDefault();
                        if (lastSelectedSlot != null)
                        {
                            // Example: last selected 10:30-11:00, step 30 minutes, looks for the
                            // slot starting at 11:00. That slot is offered only if no unavailable
                            // slot lies between 11:00 and the end of the slot found. The first
                            // slot starting at or after 11:00 is then flagged as extensible.
                            var extensionEndTime = lastSelectedSlot.StartTime.Value.Add(TimeSpan.FromMinutes(slotExtensionDurationMinutes));
                            var lastExtensionSlot = BookingSlots.Where(x => x.StartTime == extensionEndTime).FirstOrDefault();
                            if (lastExtensionSlot != null
                                && !BookingSlots.Where(x => !x.IsAvailable
                                    && x.StartTime >= lastSelectedSlot.EndTime
                                    && x.EndTime <= lastExtensionSlot.EndTime)
                                    .Any())
                            {
                                //There is next slot and no overriding bookings
                                var nextSlot = BookingSlots.Where(x => x.StartTime >= lastSelectedSlot.EndTime).FirstOrDefault();
                                if (nextSlot != null)
                                {
                                    nextSlot.IsExtensible = true;
                                }
                            }
                        }
                    }

                    // Reading back every slot flagged IsSelected keeps earlier selected slots in
                    // the extension case, and this assignment updates Booking, the price and
                    // CanBook.
                    SelectedBookingSlots = BookingSlots.Where(x => x.IsSelected).ToList();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Clears both the selected and the extensible flags on the given slots; the selection list
        /// itself is left alone. Exceptions are logged and rethrown.
        /// </summary>
        void ClearAllSlots(List<BookingSlot> slots)
        {
            try
            {
                foreach (var slot in slots)
                {
                    slot.IsSelected = false;
                    slot.IsExtensible = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Opens the booking popup when the screen is bookable and not busy. Pro users must enter a
        /// contact name first, and a blank or whitespace name shows a toast and stops. IsLoading is
        /// reset in the finally block, including on that early return.
        /// </summary>
        async void SaveBooking()
        {
            if (IsBusy || !CanBook)
            {
                return;
            }

            try
            {
                IsLoading = true;

                if (IsPro)
                {
                    if (string.IsNullOrEmpty(Booking.ContactName.EmptyIfNull().Trim()))
                    {
                        MessageDialog.Toast($"{Translator.Translate("LBL_ContactName")} {Translator.Translate("IsRequired")}", toastPosition: Acr.UserDialogs.ToastPosition.Top);
                        return;
                    }
                }

                // Difference between the device's offset and the booking's outlet offset.
                var timeOffset = (DateTimeOffset.Now.Offset - Booking.UtcOffset);
                var booking = (Booking)Booking.Clone();

                if (BookingItem.BookingDurationPattern == SystemDurationPattern.HourlyTimeslots)
                {
                    // Keeps the wall-clock time while moving it to the outlet's offset. Example:
                    // 10:00+02:00 on the device with an outlet at +00:00 gives an offset of 2h;
                    // adding it and calling ToOffset(+00:00) yields 10:00+00:00.
                    booking.StartAt = Booking.StartAt.Value.Add(timeOffset).ToOffset(Booking.UtcOffset);
                    booking.EndAt = Booking.EndAt.Value.Add(timeOffset).ToOffset(Booking.UtcOffset);
                }
                else if (BookingItem.BookingDurationPattern == SystemDurationPattern.NightlyRange
                    || BookingItem.BookingDurationPattern == SystemDurationPattern.NightlyDates)
                {
                    // Nightly times keep their local date and time but are given the outlet's
                    // offset directly.
                    booking.StartAt = new DateTimeOffset(Booking.StartAt.Value.DateTime, Booking.UtcOffset);
                    booking.EndAt = new DateTimeOffset(Booking.EndAt.Value.DateTime, Booking.UtcOffset);
                }

                // The popup receives the view model's Booking, the current item and the occurrence
                // price type built from the first selected slot.
                var viewModelParameter = new NewBookingPopupViewModelParameter
                {
                    Booking = Booking,
                    BookingItem = BookingItem,
                    OccurrencePriceType = OccurrencePriceType
                };
                await NavigateToAsync<NewBookingPopupViewModel>(viewModelParameter);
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

        /// <summary>
        /// Adds or removes one night at the end of a nightly selection. It needs an end date and at
        /// least one selected slot. +1 takes the first unselected slot dated after the last
        /// selected one and only if it is available. -1 keeps at least one night.
        /// </summary>
        void IncrementNights(int increment)
        {
            try
            {
                if (Booking == null || Booking.EndAt == null)
                {
                    return;
                }

                var lastSelectedBookingSlot = SelectedBookingSlots.LastOrDefault();
                if (lastSelectedBookingSlot == null)
                {
                    return;
                }

                if (increment == 1)
                {
                    var nextBookingSlot = BookingSlots.Where(x => x.Date > lastSelectedBookingSlot.Date && !x.IsSelected).FirstOrDefault();
                    if (nextBookingSlot == null
                        || !nextBookingSlot.IsAvailable)
                    {
                        return;
                    }
                    nextBookingSlot.IsSelected = true;
                    // Reassigning the list re-derives Booking's dates and price from the flagged
                    // slots.
                    SelectedBookingSlots = BookingSlots.Where(x => x.IsSelected).ToList();
                }
                else if (increment == -1 && SelectedBookingSlots.Count > 1)
                {
                    //Deselect last slot
                    BookingSlots.Where(x => x.IsSelected).LastOrDefault().IsSelected = false;
                    SelectedBookingSlots = BookingSlots.Where(x => x.IsSelected).ToList();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Handles month-view day taps as a two-step range pick. A first tap sets the check-in day;
        /// a second valid tap sets the check-out day. Tapping a day that has events clears the
        /// booking dates and SelectedDate. The highlighted days and CanBook are rebuilt afterwards.
        /// </summary>
        void OnMonthDateTapped(CustomCalendarButton param)
        {
            try
            {
                if (CalendarType != CalendarView.Month)
                {
                    return;
                }

                if (!param.HasEvents)
                {
                    if (Booking.StartAt != null)
                    {
                        // With a start but no end, the tap proposes an end date. Otherwise any tap
                        // starts a new range from the tapped day.
                        if (Booking.EndAt == null) //work within the same booking
                        {
                            var currentStartDate = Booking.StartAt.Value.ToLocalTime().Date;
                            var dateSelectedValid = true;

                            var newEndDate = param.Date;
                            if (newEndDate < currentStartDate)
                            {
                                dateSelectedValid = false;
                            }

                            // A range is rejected if any blocked date falls between the start and
                            // the proposed end, both days included.
                            if (dateSelectedValid && EventDates.Where(x => (x.Date >= currentStartDate) && (x.Date <= newEndDate)).ToList().Count > 0)
                            {
                                dateSelectedValid = false;
                            }

                            if (dateSelectedValid)
                            {
                                // The length is counted in whole days between start and tapped
                                // day. Starting on one day and tapping three days later gives 3.
                                // With a 1-day minimum and a 7-day maximum it is accepted.
                                var durationTimeSpan = param.Date - currentStartDate;
                                if (durationTimeSpan.TotalDays > BookingItem.MaximumDurationTime.TotalDays)
                                {
                                    dateSelectedValid = false;
                                }
                                else if (durationTimeSpan.TotalDays < BookingItem.MinimumDurationTime.TotalDays)
                                {
                                    dateSelectedValid = false;
                                }
                            }

                            if (dateSelectedValid)
                            {
                                Booking.SetEndDate(newEndDate, BookingItem.DefaultCheckOutTime);
                            }
                            else
                            {
                                // An invalid second tap starts a new range at the tapped day.
                                Booking.SetStartDate(param.Date, this.BookingItem.DefaultCheckinTime);
                                Booking.SetEndDate(null, null);
                            }
                        }
                        else //start a new booking
                        {
                            Booking.SetStartDate(param.Date, this.BookingItem.DefaultCheckinTime);
                            Booking.SetEndDate(null, null);
                        }
                    }
                    else
                    {
                        Booking.SetStartDate(param.Date, this.BookingItem.DefaultCheckinTime);
                        Booking.SetEndDate(null, null);
                    }
                }
                else
                {
                    Booking.SetStartDate(null, null);
                    Booking.SetEndDate(null, null);

                    this.SelectedDate = null;
                }

                // Lists every day from the start date to the end date in local time, both
                // included; three days apart gives four dates. With only a start, it lists that
                // single day.
                var dates = new List<DateTime>();
                if (Booking.StartAt.HasValue)
                {
                    var start = Booking.StartAt.Value.ToLocalTime().Date;
                    var end = start;
                    if (Booking.EndAt.HasValue)
                    {
                        end = Booking.EndAt.Value.ToLocalTime().Date;
                    }

                    while (start <= end)
                    {
                        dates.Add(start);
                        start = start.AddDays(1);
                    }

                }
                SelectedDates = dates;

                RefreshCanBook();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Applies a tapped event to Booking, refreshes CanBook and opens the session summary popup
        /// with the booking and a clone of the event. Taps while busy, or with no event, are
        /// ignored. Only event-timeslot items copy the event into Booking.
        /// </summary>
        async void OnEventTapped(Event param)
        {
            if (IsBusy || param == null)
            {
                return;
            }

            try
            {
                switch (BookingItem.BookingDurationPattern)
                {
                    case SystemDurationPattern.EventTimeslot:
                        Booking.BookingItem_Name = param.Name;
                        Booking.StartAt = param.StartAt;
                        Booking.EndAt = param.EndAt;
                        Booking.HasTimeSlot = true;
                        break;
                }

                // Runs before navigating, but checks SelectedEvent, which this handler does not
                // set.
                RefreshCanBook();

                var viewModelParameter = new BookingSessionSummaryPopupViewModelParameter
                {
                    Booking = Booking,
                    BookingItem = BookingItem,
                    SelectedEvent = param.Clone()
                };

                await NavigateToAsync<BookingSessionSummaryPopupViewModel>(viewModelParameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Runs after the item changes, once SimilarBookingItems is set up. It marks only the
        /// current item as selected, tells the page to scroll to it, and reloads its slots.
        /// </summary>
        async void OnBookingItemChanged()
        {
            try
            {
                if (IsSimilarBookingItemsInitialized)
                {
                    SimilarBookingItems.ForEach(x => x.IsSelected = false);
                    BookingItem.IsSelected = true;

                    MessagingCenter.Send(this, "ScrollToSelectedBookingItem");

                    await PopulateSlots();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads the consumer's member prices for the current item. It runs only outside the
        /// Gartevik app, once both window limits and an item exist. The list is reset to empty
        /// first, so RefreshBookingPrice sees no stale prices while the request runs.
        /// </summary>
        async void LoadConsumerMemberPrices()
        {
            try
            {
                if (App.IsGartevikApp
                    || !MinimumDate.HasValue
                    || !MaximumDate.HasValue
                    || BookingItem == null)
                {
                    return;
                }

                BookingItemConsumerMemberPrices = new List<BookingItemConsumerMemberPrice>();

                // Window limits are read as outlet-local times by giving them the outlet's UTC
                // offset.
                DateTimeOffset searchFromDate = new DateTimeOffset(DateTime.SpecifyKind(MinimumDate.Value, DateTimeKind.Unspecified), Outlet.UtcOffset);
                DateTimeOffset searchToDate = new DateTimeOffset(DateTime.SpecifyKind(MaximumDate.Value, DateTimeKind.Unspecified), Outlet.UtcOffset);

                // Filter in the service's search syntax: this consumer and item, effective before
                // the window start, and either open-ended or effective past the window end.
                string search = $"{nameof(BookingItemConsumerMemberPrice.ConsumerID)}:equals:{App.SettingsService.ConsumerID}"
                    + $":and:{nameof(BookingItemConsumerMemberPrice.BookingItemID)}:equals:{BookingItem.ID}"
                    + $":and:EffectiveFrom:less_than:{searchFromDate.ToHttpParameterDateTime(true)}"
                    + $":and:(EffectiveTo:isnull::or:EffectiveTo:greater_than:{searchToDate.ToHttpParameterDateTime(true)})";

                BookingItemConsumerMemberPrices = await ViewModelLocator.Resolve<IGenericService>()
                        .GetItemsLiveAsync_Search<BookingItemConsumerMemberPrice>(search, -1, null, "", "", null, "", false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// For event items, computes which month-calendar days have no active event for the item.
        /// The list is emptied first and stays empty for the synthetic ID 0 item, when the search
        /// returns null or when no calendar buttons exist yet.
        /// </summary>
        async void LoadEventDatesDisabled()
        {
            try
            {
                SessionDisabledDates = new List<DateTime>();

                if (BookingItem.ID == 0)
                {
                    return;
                }

                DateTimeOffset searchFromDate = new DateTimeOffset(DateTime.SpecifyKind(MinimumDate.Value, DateTimeKind.Unspecified), Outlet.UtcOffset);
                DateTimeOffset searchToDate = new DateTimeOffset(DateTime.SpecifyKind(MaximumDate.Value, DateTimeKind.Unspecified), Outlet.UtcOffset);

                // Active events of this item whose StartAt is strictly inside the outlet-local
                // calendar window.
                string search = $"({nameof(Event.IsActive)}:equals:{Convert.ToInt32(true)})" +
                    $":and:({nameof(Event.BookingItemID)}:equals:{BookingItem.ID})" +
                    $":and:(StartAt:greater_than:{searchFromDate.ToHttpParameterDateTime(true)})" +
                    $":and:(StartAt:less_than:{searchToDate.ToHttpParameterDateTime(true)})";

                // Requests only the ID, StartAt and EndAt fields, sorted by StartAt ascending.
                var result = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<Event>(search, null, null,
                    "ID, StartAt, EndAt", nameof(Event.StartAt), ApiSortOrder.ASC, "", false);

                if (result != null && CalendarButtons != null)
                {
                    // Starts from every day shown on the calendar and removes each day on which an
                    // event starts in local time; the days left are disabled.
                    List<DateTime> dates = new List<DateTime>(CalendarButtons.Select(x => x.Date)).ToList();
                    List<DateTime> eventDates = new List<DateTime>(result.Select(x => x.StartAt.ToLocalTime().Date).Distinct()).ToList();
                    dates.RemoveAll(x => eventDates.Contains(x));

                    SessionDisabledDates = dates;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Sets Booking's currency and price. Per-participant items are skipped, and so are
        /// per-occurrence items until a price type is known. The item's price is the base, and a
        /// matching member price replaces it. Hourly prices scale with duration. Exceptions are
        /// logged and rethrown.
        /// </summary>
        void RefreshBookingPrice(int? occurrencePriceTypeID = null)
        {
            try
            {
                if (BookingItem.IsPricedPerParticipant)
                {
                    return;
                }
                if (BookingItem.IsPricedPerOccurrence && !occurrencePriceTypeID.HasValue)
                {
                    return;
                }

                decimal? price = BookingItem.Price;

                if (BookingItemConsumerMemberPrices != null && BookingItemConsumerMemberPrices.Any())
                {
                    BookingItemConsumerMemberPrice memberPrice = null;
                    // Member prices must be in effect at the booking start and match this item and
                    // consumer; the highest ID comes first.
                    var effectivePrices = BookingItemConsumerMemberPrices
                        .Where(x => x.EffectiveFrom <= Booking.StartAt
                            && (x.EffectiveTo == null || x.EffectiveTo >= Booking.StartAt)
                            && x.BookingItemID == BookingItem.ID
                            && x.ConsumerID == App.SettingsService.ConsumerID)
                        .OrderByDescending(x => x.ID)
                        .ToList();
                    if (!occurrencePriceTypeID.HasValue)
                    {
                        memberPrice = effectivePrices.FirstOrDefault();
                    }
                    else
                    {
                        // With a price type, only a member price of that same type is used.
                        memberPrice = effectivePrices.Where(x => x.OccurrencePriceTypeID == occurrencePriceTypeID).FirstOrDefault();
                    }
                    if (memberPrice != null)
                    {
                        price = memberPrice.Price;

                        Booking.CurrencyID = memberPrice.CurrencyID;
                        Booking.Currency_Symbol = memberPrice.Currency_Symbol;
                    }
                }

                Booking.CurrencyID = BookingItem.CurrencyID;
                Booking.Currency_Symbol = BookingItem.Currency_Symbol;

                var returnPrice = price;

                if (price != null
                    && BookingItem.BookingDurationPattern == SystemDurationPattern.HourlyTimeslots)
                {
                    if (Booking.EndAt != null
                        && Booking.StartAt != null)
                    {
                        var durationTimeSpan = Booking.EndAt.Value - Booking.StartAt.Value;
                        // The base price covers the minimum duration. Price 20 with a 60-minute
                        // minimum and a 90-minute booking gives 20 / 60 × 90 = 30.
                        var pricePerMinute = price / (decimal)BookingItem.MinimumDurationTime.TotalMinutes;
                        returnPrice = pricePerMinute * (decimal)durationTimeSpan.TotalMinutes;
                        // Rounded to two decimal places through the shared Functions helper.
                        Booking.Price = Functions.ToDecimal(returnPrice.Value, 2);
                    }
                }
                // Non-hourly items, and hourly items without both times, get the base or member
                // price unchanged.
                Booking.Price = returnPrice;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
