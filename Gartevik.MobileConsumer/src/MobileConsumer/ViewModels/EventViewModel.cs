/*
 * Drives an event screen that switches among New, View and Edit modes held in ScreenMode.
 * InitializeAsync either builds a fresh private, upcoming Event prefilled from the stored user's
 * contact details, or loads an existing one through LoadEvent. LoadEvent fetches the record, fills
 * the date and time picker fields from its start and end, and fetches its attendance rows. Setting
 * EventAttendances splits the rows into ListGoing and ListNotGoing and refreshes
 * CurrentUserAttendance. Save turns the pickers back into StartAt and EndAt before inserting,
 * discard refetches or navigates back, and the going and not-going commands upsert the user's
 * attendance and then reload the whole event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Base;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using System.Windows.Input;
using Xamarin.Forms;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Gartevik.Core.Exceptions;
using System.Collections.ObjectModel;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// The picker properties on Event are the editable form of StartAt and EndAt: every load copies
    /// StartAt and EndAt into them, and save rebuilds StartAt and EndAt from them.
    /// </summary>
    public class EventViewModel : ViewModelBase
    {
        #region VARIABLES

        Event _event;
        ScreenMode _screenMode;
        ObservableCollection<EventAttendance> _eventAttendances;
        ObservableCollection<EventAttendance> _listGoing;
        ObservableCollection<EventAttendance> _listNotGoing;

        private readonly IEventService _eventService;

        #endregion

        #region PROPERTIES

        public ScreenMode ScreenMode
        {
            get { return _screenMode; }
            set
            {
                _screenMode = value;
                OnPropertyChanged("ScreenMode");
            }
        }

        public Event Event
        {
            get { return _event; }
            set
            {
                _event = value;
                OnPropertyChanged("Event");
            }
        }

        public ObservableCollection<EventAttendance> EventAttendances
        {
            get { return _eventAttendances; }
            set
            {
                _eventAttendances = value;

                // Each assignment builds new collections rather than editing the old ones, so
                // bindings see a fresh ListGoing and, for a non-null value, a fresh ListNotGoing.
                ListGoing = new ObservableCollection<EventAttendance>();
                if (value != null)
                {
                    ListGoing = new ObservableCollection<EventAttendance>(value.Where(x => x.IsAttending).ToList());
                    ListNotGoing = new ObservableCollection<EventAttendance>(value.Where(x => !x.IsAttending).ToList());
                }
                OnPropertyChanged("EventAttendances");
                // CurrentUserAttendance is computed from EventAttendances, so its change notice is
                // raised here, where its source changes.
                OnPropertyChanged("CurrentUserAttendance");
            }
        }

        public ObservableCollection<EventAttendance> ListGoing
        {
            get { return _listGoing; }
            set
            {
                _listGoing = value;

                OnPropertyChanged("ListGoing");
            }
        }

        public ObservableCollection<EventAttendance> ListNotGoing
        {
            get { return _listNotGoing; }
            set
            {
                _listNotGoing = value;

                OnPropertyChanged("ListNotGoing");
            }
        }

        public EventAttendance CurrentUserAttendance
        {
            get
            {
                if (EventAttendances == null)
                    return null;

                // With several rows for the same consumer only the first in collection order
                // counts, which after LoadEvent is the most recently modified one.
                return EventAttendances.Where(x => x.ConsumerID == App.SettingsService.ConsumerID).FirstOrDefault();
            }
        }

        #endregion

        #region COMMANDS
        /// <summary>
        /// Filled by LoadCategories in name order; left unchanged when the service returns null.
        /// </summary>
        public List<Gartevik.Models.Category> AllCategories { get; set; }

        #region EDITION

        /// <summary>
        /// Each of these expression-bodied properties creates a new Command on every read.
        /// </summary>
        public ICommand CommandEditEventInfo => new Command(OnEditEventInfoTapped);

        /// <summary>
        /// The bound int parameter is stored as Event.SystemPrivacyID without conversion.
        /// </summary>
        public ICommand CommandPrivacyTapped => new Command<int>((param) => SetEventPrivacy(param));

        public ICommand CommandSaveTapped => new Command(OnSaveEvent);

        public ICommand CommandDiscardCommunity => new Command(OnDiscardEvent);


        #endregion

        #region RESERVATION

        /// <summary>
        /// Both reservation commands share ChangeAttendance and differ only in the IsAttending
        /// value they send.
        /// </summary>
        public ICommand CommandNotGoingTapped => new Command(() => ChangeAttendance(false));

        public ICommand CommandGoingTapped => new Command(() => ChangeAttendance(true));
        #endregion

        #endregion

        public EventViewModel(INavigationService navigationService, IEventService eventService) : base(navigationService)
        {
            _eventService = eventService;
        }

        #region UTILITIES

        /// <summary>
        /// Navigation data that is not an EventViewModelParameter leaves the screen with no event
        /// and no mode change.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                await base.InitializeAsync(navigationData);

                EventViewModelParameter param = navigationData as EventViewModelParameter;
                if (param != null)
                {
                    if (param.IsNew)
                    {
                        ScreenMode = ScreenMode.New;

                        // The default start is tomorrow, one hour later, cut to the whole hour: at
                        // 14:35 today it becomes 15:00 tomorrow at the device offset, and the end
                        // is 16:00.
                        DateTimeOffset now = DateTimeOffset.Now.AddDays(1).AddHours(1);
                        DateTimeOffset dtStart = new DateTimeOffset(now.Year, now.Month, now.Day, now.Hour, 00, 00, now.Offset);
                        DateTimeOffset dtEnd = dtStart.AddHours(1);

                        // The pickers get the local date and time of day of StartAt and EndAt,
                        // because OnSaveEvent rebuilds both values from them.
                        Event _newEvent = new Event
                        {
                            ContactName = App.SettingsService.Name,
                            ContactEmail = App.SettingsService.Email,
                            ContactMobile = App.SettingsService.Mobile,
                            StartAt = dtStart,
                            EndAt = dtEnd,
                            StartDatePicker = dtStart.ToLocalTime().Date,
                            EndDatePicker = dtEnd.ToLocalTime().Date,
                            StartTimePicker = dtStart.ToLocalTime().TimeOfDay,
                            EndTimePicker = dtEnd.ToLocalTime().TimeOfDay,
                            IsActive = true,
                            SystemPrivacyID = (int)SystemPrivacy.Private,
                            SystemBookingStatusID = (int)SystemBookingStatus.Upcoming,
                        };


                        // Without a Community the new event keeps CommunityID at its default.
                        if (param.Community != null)
                        {
                            _newEvent.CommunityID = param.Community.ID;
                            _newEvent.Community_Name = param.Community.Name;
                        }

                        Event = _newEvent;
                    }
                    else
                    {
                        ScreenMode = ScreenMode.View;
                        // Only the ID of the passed event is read; LoadEvent fetches the full
                        // record again.
                        await LoadEvent(param.Event.ID);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

        }

        private void SetEventPrivacy(int param)
        {
            // Does nothing when no event is loaded.
            if (Event == null)
                return;

            try
            {
                Event.SystemPrivacyID = param;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it, and AllCategories is set whenever the fetch
        /// completes.
        /// </summary>
        private async void LoadCategories()
        {
            try
            {
                IGenericService genericService = ViewModelLocator.Resolve<IGenericService>();
                List<Gartevik.Models.Category> categories = await genericService.GetItemsLiveAsync<Gartevik.Models.Category>();

                if (categories != null)
                {
                    AllCategories = categories.OrderBy(x => x.Name).ToList();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion

        #region EDITION

        private void OnEditEventInfoTapped()
        {
            if (IsBusy)
                return;

            try
            {
                // Only the mode changes; the Event on screen becomes the one being edited with no
                // copy taken, which is why OnDiscardEvent restores it by refetching.
                ScreenMode = ScreenMode.Edit;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Insert is called in New and Edit mode alike; on a non-null result the event is reloaded
        /// by the returned ID and the screen goes to View, while a null result leaves the current
        /// mode.
        /// </summary>
        private async void OnSaveEvent()
        {
            if (IsBusy)
                return;

            try
            {
                IsLoading = true;

                // Picker values are combined into a local date-time and tagged with the device's
                // offset that applies on the event's own date.
                Event.StartAt = new DateTimeOffset(Event.StartDatePicker.Add(Event.StartTimePicker), TimeZoneInfo.Local.GetUtcOffset(Event.StartDatePicker.Add(Event.StartTimePicker)));
                // EndAt is built the same way from the end pickers, so an end that falls on the
                // other side of a daylight-saving change gets its own offset.
                Event.EndAt = new DateTimeOffset(Event.EndDatePicker.Add(Event.EndTimePicker), TimeZoneInfo.Local.GetUtcOffset(Event.EndDatePicker.Add(Event.EndTimePicker)));

                Event _savedEvent = await _eventService.Insert(Event);

                if (_savedEvent != null)
                {
                    // Reloading refreshes pickers and attendance from the stored record rather
                    // than from the edited object.
                    await LoadEvent(_savedEvent.ID);
                    ScreenMode = ScreenMode.View;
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

        private async void OnDiscardEvent()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // A new event has nothing stored to restore, so the page is popped; otherwise the
                // edited Event is replaced by a fresh copy from the service.
                if (ScreenMode == ScreenMode.New)
                {
                    await GoBackAsync(null, true);
                }
                else
                {
                    Event _tempEvent = await _eventService.GetRecord(Event.ID);

                    // If the refetch returns null the edited values stay on screen and the mode
                    // does not change.
                    if (_tempEvent != null)
                    {
                        Event = _tempEvent;
                        // The pickers are filled as LoadEvent fills them, so a later edit starts
                        // from the stored times.
                        Event.StartDatePicker = _tempEvent.StartAt.ToLocalTime().Date;
                        Event.EndDatePicker = _tempEvent.EndAt.ToLocalTime().Date;
                        Event.StartTimePicker = _tempEvent.StartAt.ToLocalTime().TimeOfDay;
                        Event.EndTimePicker = _tempEvent.EndAt.ToLocalTime().TimeOfDay;
                        ScreenMode = ScreenMode.View;
                    }
                }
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

        #endregion

        #region UTILITIES

        /// <summary>
        /// Shared by InitializeAsync, OnSaveEvent and ChangeAttendance; failures are handled here,
        /// so callers carry on after it even when nothing was loaded.
        /// </summary>
        private async Task LoadEvent(int id)
        {
            try
            {
                IsLoading = true;

                Event _event = await _eventService.GetRecord(id);

                if (_event != null)
                {
                    Event = _event;

                    Event.StartDatePicker = _event.StartAt.ToLocalTime().Date;
                    Event.EndDatePicker = _event.EndAt.ToLocalTime().Date;
                    Event.StartTimePicker = _event.StartAt.ToLocalTime().TimeOfDay;
                    Event.EndTimePicker = _event.EndAt.ToLocalTime().TimeOfDay;


                    // Builds the filter text the generic search takes; for event ID 42 it is
                    // (EventID:equals:42).
                    string filterText = String.Format("({0}{1}{2})", "EventID", ":equals:", Event.ID);
                    IGenericService service = ViewModelLocator.Resolve<IGenericService>();
                    List<EventAttendance> _eventAttendances = await service.GetItemsLiveAsync_Search<EventAttendance>(filterText);

                    // Setting an empty collection first means a null search result still clears
                    // the previous rows and both going lists.
                    EventAttendances = new ObservableCollection<EventAttendance>();
                    if (_eventAttendances != null)
                    {
                        // Newest rows first, which is also the order CurrentUserAttendance
                        // searches in.
                        EventAttendances = new ObservableCollection<EventAttendance>(_eventAttendances.OrderByDescending(x => x.LastModifiedDate));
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


        #endregion

        #region RESERVATION

        /// <summary>
        /// Sends one record with a single seat for the stored consumer; when the user already has a
        /// row its GUID is copied onto the new record, otherwise GUID keeps its default.
        /// </summary>
        private async void ChangeAttendance(bool isAttending)
        {
            if (IsBusy)
                return;

            try
            {
                IsLoading = true;

                IEventAttendanceService service = ViewModelLocator.Resolve<IEventAttendanceService>();

                EventAttendance _attendance = new EventAttendance
                {
                    ConsumerID = App.SettingsService.ConsumerID,
                    EventID = Event.ID,
                    IsAttending = isAttending,
                    NbOfSeats = 1
                };


                if (CurrentUserAttendance != null)
                {
                    _attendance.GUID = CurrentUserAttendance.GUID;
                }

                EventAttendance _InsertedRecord = await service.InsertOrUpdate(_attendance);

                if (_InsertedRecord != null)
                {
                    // IsLoading is cleared before the reload; LoadEvent sets it again for its own
                    // run and clears it at the end.
                    IsLoading = false;

                    await LoadEvent(Event.ID);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        #endregion
    }

    /// <summary>
    /// Navigation data for EventViewModel: IsNew selects create mode with an optional Community,
    /// otherwise Event supplies the ID to load.
    /// </summary>
    public class EventViewModelParameter
    {
        public bool IsNew { get; set; }

        public Community Community { get; set; }
        public Event Event { get; set; }
    }
}
