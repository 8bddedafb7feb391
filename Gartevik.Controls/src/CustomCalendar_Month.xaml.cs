/*
 * Renders a scrollable calendar as one group of day buttons for each month from MinDate's month
 * through MaxDate's month, with weeks laid out Monday first. Setting MinDate or MaxDate calls
 * PopulateCalendar. Once both have values, it builds the groups a single time, keeps the real
 * (non-blank) day buttons in CalendarButtons, applies the current event, disabled and selected
 * lists, and hands the groups to the collection view. After that, assigning EventDates,
 * DisabledDates or SelectedDates flips flags on matching buttons, and assigning SelectedDate goes
 * through RefreshSelectedDate, which moves the single selection and runs DateChangedCommand.
 * Tapping a cell can set SelectedDate and then runs CalendarButtonTappedCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomCalendar_Month : ContentView
    {
        #region Bindable Properties

        /// <summary>
        /// RefreshSelectedDate executes this command with the new SelectedDate value, but only when
        /// that date has a button and CanExecute accepts it.
        /// </summary>
        public static readonly BindableProperty DateChangedCommandProperty =
            BindableProperty.Create(
                "DateChangedCommand",
                typeof(ICommand),
                typeof(CustomCalendar_Month),
                null,
                BindingMode.TwoWay);

        /// <summary>
        /// Executed on every tap of a non-blank cell, including disabled cells. It receives the
        /// tapped CustomCalendarButton, or null when CanExecute rejects the button but accepts
        /// null.
        /// </summary>
        public static readonly BindableProperty CalendarButtonTappedCommandProperty =
            BindableProperty.Create(
                "CalendarButtonTappedCommand",
                typeof(ICommand),
                typeof(CustomCalendar_Month),
                null,
                BindingMode.TwoWay);

        /// <summary>
        /// Changing this calls PopulateCalendar, but nothing is built until MaxDate also has a
        /// value. Only the year and month are used, so any day within the month yields the same
        /// first group.
        /// </summary>
        public static readonly BindableProperty MinDateProperty =
            BindableProperty.Create(
                "MinDate",
                typeof(DateTime?),
                typeof(CustomCalendar_Month),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnMinDatePropertyChanged);

        /// <summary>
        /// Paired with MinDate: only the year and month count, and the month containing this date
        /// is the last group built.
        /// </summary>
        public static readonly BindableProperty MaxDateProperty =
            BindableProperty.Create(
                "MaxDate",
                typeof(DateTime?),
                typeof(CustomCalendar_Month),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnMaxDatePropertyChanged);

        /// <summary>
        /// Each of the six colour properties is read only when buttons are constructed in
        /// PopulateCalendarButtons_Month. None registers a change handler, so changing a colour
        /// after population does not rebuild the existing buttons.
        /// </summary>
        public static readonly BindableProperty SelectedDateBackgroundColorProperty =
            BindableProperty.Create(
                "SelectedDateBackgroundColor",
                typeof(Color),
                typeof(CustomCalendar_Month),
                Color.Accent,
                BindingMode.TwoWay);

        public static readonly BindableProperty SelectedDateTextColorProperty =
            BindableProperty.Create(
                "SelectedDateTextColor",
                typeof(Color),
                typeof(CustomCalendar_Month),
                Color.Black,
                BindingMode.TwoWay);

        public static readonly BindableProperty DateBackgroundColorProperty =
            BindableProperty.Create(
                "DateBackgroundColor",
                typeof(Color),
                typeof(CustomCalendar_Month),
                Color.White,
                BindingMode.TwoWay);

        public static readonly BindableProperty DateTextColorProperty =
            BindableProperty.Create(
                "DateTextColor",
                typeof(Color),
                typeof(CustomCalendar_Month),
                Color.Black,
                BindingMode.TwoWay);

        public static readonly BindableProperty DisabledDateBackgroundColorProperty =
            BindableProperty.Create(
                "DisabledDateBackgroundColor",
                typeof(Color),
                typeof(CustomCalendar_Month),
                Color.Black,
                BindingMode.TwoWay);

        public static readonly BindableProperty DisabledDateTextColorProperty =
            BindableProperty.Create(
                "DisabledDateTextColor",
                typeof(Color),
                typeof(CustomCalendar_Month),
                Color.White,
                BindingMode.TwoWay);

        /// <summary>
        /// Its change handler reacts only when the new value is a date, so setting this back to
        /// null leaves the current selection highlighted.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(
                "SelectedDate",
                typeof(DateTime?),
                typeof(CustomCalendar_Month),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnSelectedDatePropertyChanged);

        /// <summary>
        /// Bindable properties raise the change handler only when a different value is assigned.
        /// Adding to or removing from the same List instance therefore updates no buttons; assign a
        /// new list instead.
        /// </summary>
        public static readonly BindableProperty EventDatesProperty =
            BindableProperty.Create(
                "EventDates",
                typeof(List<DateTime>),
                typeof(CustomCalendar_Month),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnEventDatesChanged);

        /// <summary>
        /// Marks matching buttons as disabled, on top of the past dates
        /// PopulateCalendarButtons_Month disables itself. Like the other lists, it must be
        /// replaced, not mutated, to take effect.
        /// </summary>
        public static readonly BindableProperty DisabledDatesProperty =
            BindableProperty.Create(
                "DisabledDates",
                typeof(List<DateTime>),
                typeof(CustomCalendar_Month),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnDisabledDatesChanged);

        /// <summary>
        /// Can mark several buttons as selected at once. A later change of SelectedDate clears
        /// every selected button except the new one, including those set from this list.
        /// </summary>
        public static readonly BindableProperty SelectedDatesProperty =
            BindableProperty.Create(
                "SelectedDates",
                typeof(List<DateTime>),
                typeof(CustomCalendar_Month),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnSelectedDatesChanged);

        /// <summary>
        /// Only controls whether a tap changes SelectedDate. CalendarButtonTappedCommand still runs
        /// when this is false.
        /// </summary>
        public static readonly BindableProperty IsDateSelectionEnabledProperty =
            BindableProperty.Create(
                "IsDateSelectionEnabled",
                typeof(bool),
                typeof(CustomCalendar_Month),
                true,
                BindingMode.TwoWay);

        #endregion Bindable Properties

        #region Public Properties

        public List<CustomCalendarMonth> MonthCalendarSource { get; set; }

        /// <summary>
        /// Set by PopulateCalendar from the build result. While true, further MinDate/MaxDate
        /// changes do not rebuild the months unless something resets it to false.
        /// </summary>
        public bool HasBeenPopulated { get; set; }

        /// <summary>
        /// Starts empty so the list handlers can search it before the calendar has been populated.
        /// </summary>
        private List<CustomCalendarButton> _calendarButtons = new List<CustomCalendarButton>();

        /// <summary>
        /// Holds only the real day buttons of every month, never the leading blank cells. All the
        /// date lookups in the change handlers and RefreshSelectedDate search this list.
        /// </summary>
        public List<CustomCalendarButton> CalendarButtons
        {
            get
            {
                return _calendarButtons;
            }
            set
            {
                _calendarButtons = value;
                // Raised so bindings to CalendarButtons see the list built by
                // PopulateCalendarButtons_Month.
                OnPropertyChanged("CalendarButtons");
            }
        }

        #endregion Public Properties

        #region "Events / Action Handlers"

        /// <summary>
        /// Triggers a build attempt. It only succeeds once both bounds are set and the calendar has
        /// not been built yet.
        /// </summary>
        private static void OnMinDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                CustomCalendar_Month calendar = bindable as CustomCalendar_Month;

                if (calendar != null)
                {
                    calendar.PopulateCalendar();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                // Unlike the list handlers, which swallow errors, this logs the error and rethrows
                // it, so the failure reaches whoever set MinDate.
                throw ex;
            }
        }

        /// <summary>
        /// Mirrors OnMinDatePropertyChanged for the upper bound, including the log-and-rethrow
        /// behaviour.
        /// </summary>
        private static void OnMaxDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                CustomCalendar_Month calendar = bindable as CustomCalendar_Month;

                if (calendar != null)
                {
                    calendar.PopulateCalendar();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// A DateTime? holding a value arrives boxed as a DateTime, while a cleared value arrives
        /// as null, so this check skips the refresh when SelectedDate is cleared.
        /// </summary>
        private static void OnSelectedDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var calendar = bindable as CustomCalendar_Month;

                if (calendar != null && newValue is DateTime)
                {
                    calendar.RefreshSelectedDate();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Works as a diff in two passes. First it clears HasEvents on buttons whose dates were in
        /// the old list but not the new one, then it sets HasEvents for every date in the new list.
        /// A null new list leaves all flags unchanged. PopulateCalendarButtons_Month also calls
        /// this with a null old value, so only the setting pass runs.
        /// </summary>
        private static void OnEventDatesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var eventDates = newValue as List<DateTime>;

                if (eventDates != null)
                {
                    var calendar = bindable as CustomCalendar_Month;

                    if (calendar != null && calendar.CalendarButtons != null)
                    {
                        var oldEvents = oldValue as List<DateTime>;

                        if (oldEvents != null)
                        {
                            // The membership test uses the date part of each old entry, but the
                            // button lookup below compares the full DateTime. A date carrying a
                            // time of day therefore only matches a button whose Date has that same
                            // time.
                            foreach (var date in oldEvents.Where(x => !eventDates.Contains(x.Date)))
                            {
                                var button = calendar.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();

                                if (button != null)
                                {
                                    button.HasEvents = false;
                                }
                            }
                        }

                        // Dates outside the built months, or lists applied before population, find
                        // no button and are skipped silently.
                        foreach (var date in eventDates)
                        {
                            var calendarDate = calendar.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();

                            if (calendarDate != null)
                            {
                                calendarDate.HasEvents = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are handed to the handler and not rethrown, so a failed update leaves the
                // flags partly applied.
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Same two-pass diff as OnEventDatesChanged, applied to IsDisabled. The clearing pass sets
        /// IsDisabled to false even on buttons that were disabled for being in the past.
        /// </summary>
        private static void OnDisabledDatesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var disabledDates = newValue as List<DateTime>;

                if (disabledDates != null)
                {
                    var calendar = bindable as CustomCalendar_Month;

                    if (calendar != null && calendar.CalendarButtons != null)
                    {
                        var oldEvents = oldValue as List<DateTime>;

                        if (oldEvents != null)
                        {
                            foreach (var date in oldEvents.Where(x => !disabledDates.Contains(x.Date)))
                            {
                                var button = calendar.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();

                                if (button != null)
                                {
                                    button.IsDisabled = false;
                                }
                            }
                        }

                        foreach (var date in disabledDates)
                        {
                            var calendarDate = calendar.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();

                            if (calendarDate != null)
                            {
                                calendarDate.IsDisabled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Same two-pass diff applied to IsSelected. Because it does not go through SelectedDate,
        /// it neither clears other selections nor executes DateChangedCommand.
        /// </summary>
        private static void OnSelectedDatesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var selectedDates = newValue as List<DateTime>;

                if (selectedDates != null)
                {
                    var calendar = bindable as CustomCalendar_Month;

                    if (calendar != null)
                    {
                        var oldSelectedDates = oldValue as List<DateTime>;

                        if (oldSelectedDates != null)
                        {
                            foreach (var date in oldSelectedDates.Where(x => !selectedDates.Contains(x.Date)))
                            {
                                var button = calendar.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();

                                if (button != null)
                                {
                                    button.IsSelected = false;
                                }
                            }
                        }

                        foreach (var date in selectedDates)
                        {
                            var calendarDate = calendar.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();

                            if (calendarDate != null)
                            {
                                calendarDate.IsSelected = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion "Events / Action Handlers"

        #region Public Properties

        public ICommand DateChangedCommand
        {
            get
            {
                return (ICommand)GetValue(DateChangedCommandProperty);
            }
            set
            {
                SetValue(DateChangedCommandProperty, value);
            }
        }

        public ICommand CalendarButtonTappedCommand
        {
            get
            {
                return (ICommand)GetValue(CalendarButtonTappedCommandProperty);
            }
            set
            {
                SetValue(CalendarButtonTappedCommandProperty, value);
            }
        }

        public DateTime? MinDate
        {
            get
            {
                return (DateTime?)GetValue(MinDateProperty);
            }
            set
            {
                SetValue(MinDateProperty, value);
            }
        }

        public DateTime? MaxDate
        {
            get
            {
                return (DateTime?)GetValue(MaxDateProperty);
            }
            set
            {
                SetValue(MaxDateProperty, value);
            }
        }

        public Color SelectedDateBackgroundColor
        {
            get
            {
                return (Color)GetValue(SelectedDateBackgroundColorProperty);
            }
            set
            {
                SetValue(SelectedDateBackgroundColorProperty, value);
            }
        }

        public Color SelectedDateTextColor
        {
            get
            {
                return (Color)GetValue(SelectedDateTextColorProperty);
            }
            set
            {
                SetValue(SelectedDateTextColorProperty, value);
            }
        }

        public Color DateBackgroundColor
        {
            get
            {
                return (Color)GetValue(DateBackgroundColorProperty);
            }
            set
            {
                SetValue(DateBackgroundColorProperty, value);
            }
        }

        public Color DateTextColor
        {
            get
            {
                return (Color)GetValue(DateTextColorProperty);
            }
            set
            {
                SetValue(DateTextColorProperty, value);
            }
        }

        public Color DisabledDateBackgroundColor
        {
            get
            {
                return (Color)GetValue(DisabledDateBackgroundColorProperty);
            }
            set
            {
                SetValue(DisabledDateBackgroundColorProperty, value);
            }
        }

        public Color DisabledDateTextColor
        {
            get
            {
                return (Color)GetValue(DisabledDateTextColorProperty);
            }
            set
            {
                SetValue(DisabledDateTextColorProperty, value);
            }
        }

        public DateTime? SelectedDate
        {
            get
            {
                return (DateTime?)GetValue(SelectedDateProperty);
            }
            set
            {
                SetValue(SelectedDateProperty, value);
            }
        }

        public List<DateTime> EventDates
        {
            get
            {
                return (List<DateTime>)GetValue(EventDatesProperty);
            }
            set
            {
                SetValue(EventDatesProperty, value);
            }
        }

        public List<DateTime> SelectedDates
        {
            get
            {
                return (List<DateTime>)GetValue(SelectedDatesProperty);
            }
            set
            {
                SetValue(SelectedDatesProperty, value);
            }
        }

        public List<DateTime> DisabledDates
        {
            get
            {
                return (List<DateTime>)GetValue(DisabledDatesProperty);
            }
            set
            {
                SetValue(DisabledDatesProperty, value);
            }
        }

        public bool IsDateSelectionEnabled
        {
            get
            {
                return (bool)GetValue(IsDateSelectionEnabledProperty);
            }
            set
            {
                SetValue(IsDateSelectionEnabledProperty, value);
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// If InitializeComponent fails, the error is handled here and the view is still
        /// constructed.
        /// </summary>
        public CustomCalendar_Month()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Guards the build so it runs only when both bounds are set and no successful build has
        /// happened yet. A failed build returns false, which leaves HasBeenPopulated false so the
        /// next bound change retries.
        /// </summary>
        public void PopulateCalendar()
        {
            try
            {
                if (MaxDate.HasValue && MinDate.HasValue && !HasBeenPopulated)
                {
                    HasBeenPopulated = PopulateCalendarButtons_Month();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// For each month it builds a group: blank cells from that week's Monday up to the 1st,
        /// then one button per real day, with past days disabled. It then rebuilds CalendarButtons
        /// and reapplies the bound lists and SelectedDate, because the new buttons start with none
        /// of those flags. Returns true on success, and false when a bound is missing or building
        /// throws.
        /// </summary>
        private bool PopulateCalendarButtons_Month()
        {
            try
            {
                if (!MaxDate.HasValue || !MinDate.HasValue)
                    return false;

                // Create the list of months that should be shown

                var start = new DateTime(MinDate.Value.Date.Year, MinDate.Value.Date.Month, 1);
                // Gives the last day of MaxDate's month. For example, with MinDate in mid-January
                // and MaxDate in mid-March, start is 1 January and end is 31 March, so the loop
                // builds January, February and March.
                var end = new DateTime(MaxDate.Value.Date.Year, MaxDate.Value.Date.Month, 1).AddMonths(1).AddDays(-1);

                var sources = new List<CustomCalendarGroup>();

                // Each month's 1st always falls before end, because end is the last day of the
                // final month. The final month is therefore included, and the loop stops after it.
                for (DateTime monthStart = start; monthStart < end; monthStart = monthStart.AddMonths(1))
                {
                    var dates = new List<CustomCalendarButton>();

                    var cellDate = monthStart;
                    // The day before the next month's 1st, which handles months of 28 to 31 days.
                    // For February in a leap year this is the 29th.
                    var monthLastDate = monthStart.AddMonths(1).AddDays(-1);

                    int diff = 0;

                    // Turns the weekday of the 1st into the number of days back to that week's
                    // Monday, because DayOfWeek counts Sunday as 0. For example, a month starting
                    // on a Wednesday gives diff 2, which produces two blank cells. A month
                    // starting on a Sunday gives diff 6.
                    switch (monthStart.DayOfWeek)
                    {
                        case DayOfWeek.Monday:
                            diff = 0;
                            break;

                        case DayOfWeek.Tuesday:
                            diff = 1;
                            break;

                        case DayOfWeek.Wednesday:
                            diff = 2;
                            break;

                        case DayOfWeek.Thursday:
                            diff = 3;
                            break;

                        case DayOfWeek.Friday:
                            diff = 4;
                            break;

                        case DayOfWeek.Saturday:
                            diff = 5;
                            break;

                        case DayOfWeek.Sunday:
                            diff = 6;
                            break;
                    }

                    // Start the calendar on the Monday of the month's first week. This will help make sure all
                    // of the columns line up appropriately
                    cellDate = cellDate.AddDays(-diff);

                    // Add blank dates for the days before the first day of the month so
                    // all of the weeks line up properly.
                    for (; cellDate < monthStart; cellDate = cellDate.AddDays(1))
                    {
                        // Blank cells still carry their real earlier date, but IsBlank keeps them
                        // out of CalendarButtons and makes taps on them do nothing.
                        var dateButton = new CustomCalendarButton(cellDate, SelectedDateBackgroundColor, SelectedDateTextColor, DateBackgroundColor, DateTextColor, DisabledDateBackgroundColor, DisabledDateTextColor);
                        dateButton.IsBlank = true;
                        dates.Add(dateButton);
                    }

                    // This loop runs on from where the blank-cell loop stopped, so cellDate must equal
                    // the 1st of the month here. Each group then holds only leading blanks plus
                    // the real days, with no trailing blanks after the last day.
                    for (; cellDate <= monthLastDate; cellDate = cellDate.AddDays(1))
                    {
                        var dateButton = new CustomCalendarButton(cellDate, SelectedDateBackgroundColor, SelectedDateTextColor, DateBackgroundColor, DateTextColor, DisabledDateBackgroundColor, DisabledDateTextColor);

                        // Whether a date counts as past is decided by the button itself. Such days
                        // start disabled, so tapping them does not change SelectedDate.
                        if (dateButton.IsPast)
                        {
                            dateButton.IsDisabled = true;
                        }
                        dates.Add(dateButton);
                    }

                    // The groups keep the blank cells, so each month lays out from a Monday column
                    // in the collection view.
                    sources.Add(new CustomCalendarGroup(dates));
                }

                // Blank dates should not go in the CalendarButtons object.
                CalendarButtons = sources.SelectMany(x => x).Where(x => x.IsBlank == false).ToList();
                // Replays the current bound lists onto the freshly built buttons. A null old value
                // skips the clearing pass, and a null list does nothing.
                OnEventDatesChanged(this, null, EventDates);
                OnDisabledDatesChanged(this, null, DisabledDates);
                OnSelectedDatesChanged(this, null, SelectedDates);
                // Selects the SelectedDate button directly instead of calling RefreshSelectedDate,
                // so the initial build marks the date without executing DateChangedCommand.
                // Selections from SelectedDates are also kept.
                if (SelectedDate.HasValue)
                {
                    var selectedButton = CalendarButtons.Where(x => x.Date == SelectedDate).FirstOrDefault();

                    if (selectedButton != null)
                    {
                        selectedButton.IsSelected = true;
                    }
                }
                // Assigned after all flags are applied, so the view's first layout already shows
                // events, disabled days and selections.
                verticalCollectionView.ItemsSource = sources;

                // Returning true sets HasBeenPopulated, which blocks any later rebuild.
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                return false;
            }
        }

        #endregion Private Methods

        #region Calendar Button Events

        /// <summary>
        /// Taps are routed through the tapped view's BindingContext. Senders that are not views, or
        /// whose context is not a CustomCalendarButton, are ignored.
        /// </summary>
        private void CalendarButtonTapped(object sender, EventArgs e)
        {
            try
            {
                var button = sender as View;

                if (button != null)
                {
                    var source = button.BindingContext as CustomCalendarButton;

                    if (source != null)
                    {
                        // Don't execute the button tapped action
                        // if the button is blank. The blank buttons only serve
                        // placeholders for alignment.
                        if (source.IsBlank)
                        {
                            return;
                        }

                        // Check for whether a date has been tapped and automatically change
                        // the SelectedDate binding to that date

                        if (IsDateSelectionEnabled && !source.IsDisabled && !source.IsSelected)
                        {
                            // Assigning SelectedDate triggers OnSelectedDatePropertyChanged, then
                            // RefreshSelectedDate, which moves the highlight and executes
                            // DateChangedCommand before the tapped command below runs. Tapping an
                            // already-selected day skips this step.
                            SelectedDate = source.Date;
                        }

                        // Runs even when the tap did not select anything, for example on a
                        // disabled day or when selection is turned off.
                        if (CalendarButtonTappedCommand != null)
                        {
                            // The command is first offered the button. If it refuses, it is
                            // offered null, and if it refuses both, nothing runs.
                            if (CalendarButtonTappedCommand.CanExecute(source))
                            {
                                CalendarButtonTappedCommand.Execute(source);
                            }
                            else if (CalendarButtonTappedCommand.CanExecute(null))
                            {
                                CalendarButtonTappedCommand.Execute(null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Keeps at most one highlight driven by SelectedDate. It clears every other selected
        /// button, then selects the matching one and notifies DateChangedCommand. It does nothing
        /// until SelectedDate has a value.
        /// </summary>
        private void RefreshSelectedDate()
        {
            try
            {
                if (!SelectedDate.HasValue || CalendarButtons == null)
                {
                    return;
                }

                // Reset the currently selected date

                foreach (var date in CalendarButtons.Where(x => x.Date != SelectedDate && x.IsSelected == true))
                {
                    // This also clears buttons selected through SelectedDates, whose list is left
                    // unchanged.
                    date.IsSelected = false;
                }

                // Select the specified date

                var dateButton = CalendarButtons.Where(x => x.Date == SelectedDate).FirstOrDefault();

                // A SelectedDate outside the built months, or one set before population, has no
                // button. The earlier selections have already been cleared, and DateChangedCommand
                // is not executed.
                if (dateButton == null)
                {
                    return;
                }

                dateButton.IsSelected = true;

                // Tell anyone bound to DateChangedCommand that the date has been changed

                if (DateChangedCommand != null && DateChangedCommand.CanExecute(SelectedDate))
                {
                    // Receives the nullable SelectedDate value, which always holds a date at this
                    // point.
                    DateChangedCommand.Execute(SelectedDate);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion Calendar Button Events
    }
}
