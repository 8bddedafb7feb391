/*
 * Builds one tappable tile per day from MinDate to MaxDate, keeps them in CalendarButtons and
 * exposes the same tiles through HorizontalCalendarSource for a horizontally scrolling strip.
 * Changing MinDate or MaxDate, or setting HasBeenPopulated back to false, calls PopulateCalendar,
 * which builds tiles only while HasBeenPopulated is false. The EventDates, DisabledDates and
 * SelectedDates handlers flip flags on tiles that already exist by comparing the old and new
 * lists, while the build step applies those lists to new tiles. A tap sets SelectedDate, whose
 * handler moves the highlight and runs DateChangedCommand, and then the tap command runs;
 * FocusOnDate scrolls the strip to one day's tile.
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
    public partial class CustomCalendar_Day : ContentView
    {
        /// <summary>
        /// Backing list that the date-list handlers, RefreshSelectedDate and the tap logic search
        /// by Date. The build step replaces it as a whole rather than editing it in place.
        /// </summary>
        List<CustomCalendarButton> _calendarButtons = new List<CustomCalendarButton>();

        /// <summary>
        /// The setter raises PropertyChanged only when the whole list is replaced. Adding or
        /// removing items in the existing list sends no notification.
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
                OnPropertyChanged(nameof(CalendarButtons));
            }
        }

        /// <summary>
        /// Defaults to null until the first successful build assigns a list. FocusOnDate relies on
        /// its order matching the children of the scrolling strip.
        /// </summary>
        public static readonly BindableProperty HorizontalCalendarSourceProperty =
            BindableProperty.Create(nameof(HorizontalCalendarSource),
                typeof(List<CustomCalendarButton>),
                typeof(CustomCalendar_Day),
                null,
                BindingMode.TwoWay);
        List<CustomCalendarButton> _horizontalCalendarSource = new List<CustomCalendarButton>();
        public List<CustomCalendarButton> HorizontalCalendarSource 
        {
            get
            {
                return (List<CustomCalendarButton>)GetValue(HorizontalCalendarSourceProperty);
            }
            set
            {
                SetValue(HorizontalCalendarSourceProperty, value);
            }
        }

        /// <summary>
        /// Run by RefreshSelectedDate with the new SelectedDate as its parameter, and only when
        /// CanExecute accepts that value.
        /// </summary>
        public static readonly BindableProperty DateChangedCommandProperty =
            BindableProperty.Create(nameof(DateChangedCommand),
                typeof(ICommand),
                typeof(CustomCalendar_Day),
                null,
                BindingMode.TwoWay);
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

        /// <summary>
        /// Run after every tap on a tile that is not blank, even when date selection is off or the
        /// tile is disabled.
        /// </summary>
        public static readonly BindableProperty CalendarButtonTappedCommandProperty =
            BindableProperty.Create(nameof(CalendarButtonTappedCommand),
                typeof(ICommand),
                typeof(CustomCalendar_Day),
                null,
                BindingMode.TwoWay);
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

        /// <summary>
        /// Each change calls PopulateCalendar, but tiles are rebuilt only while HasBeenPopulated is
        /// false. Setting MinDate first does nothing while MaxDate is null; setting MaxDate
        /// afterwards triggers the build.
        /// </summary>
        public static readonly BindableProperty MinDateProperty =
            BindableProperty.Create(nameof(MinDate), 
                typeof(DateTime?), 
                typeof(CustomCalendar_Day),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnMinDatePropertyChanged);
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

        /// <summary>
        /// Inclusive upper bound of the tile range. It has the same rebuild rules as MinDate.
        /// </summary>
        public static readonly BindableProperty MaxDateProperty =
            BindableProperty.Create(nameof(MaxDate),
                typeof(DateTime?),
                typeof(CustomCalendar_Day),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnMaxDatePropertyChanged);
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

        /// <summary>
        /// The color properties are read only when tiles are built and passed to each tile's
        /// constructor. None of them has a change handler, so this class does not pass later
        /// changes to existing tiles.
        /// </summary>
        public static readonly BindableProperty SelectedDateBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedDateBackgroundColor),
                typeof(Color), 
                typeof(CustomCalendar_Day),
                Color.Accent,
                BindingMode.TwoWay);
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

        public static readonly BindableProperty SelectedDateTextColorProperty =
            BindableProperty.Create(nameof(SelectedDateTextColor), 
                typeof(Color), 
                typeof(CustomCalendar_Day),
                Color.Black,
                BindingMode.TwoWay);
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

        public static readonly BindableProperty DateBackgroundColorProperty =
            BindableProperty.Create(nameof(DateBackgroundColor), typeof(Color), typeof(CustomCalendar_Day),
                Color.White,
                BindingMode.TwoWay);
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

        public static readonly BindableProperty DateTextColorProperty =
            BindableProperty.Create(nameof(DateTextColor), typeof(Color), typeof(CustomCalendar_Day),
                Color.Black,
                BindingMode.TwoWay);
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

        public static readonly BindableProperty DisabledDateBackgroundColorProperty =
            BindableProperty.Create(nameof(DisabledDateBackgroundColor), typeof(Color), typeof(CustomCalendar_Day),
                Color.Black,
                BindingMode.TwoWay);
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

        public static readonly BindableProperty DisabledDateTextColorProperty =
            BindableProperty.Create(nameof(DisabledDateTextColor), typeof(Color), typeof(CustomCalendar_Day),
                Color.White,
                BindingMode.TwoWay);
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

        /// <summary>
        /// The handler refreshes tiles only when the new value is a DateTime. Setting it to null
        /// leaves the current highlight as it is.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), 
                typeof(DateTime?), 
                typeof(CustomCalendar_Day),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnSelectedDatePropertyChanged);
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

        /// <summary>
        /// Tiles are matched by exact DateTime equality, including time of day. Tiles take
        /// MinDate's time of day, so if MinDate is at 09:00, an entry at midnight matches no tile.
        /// </summary>
        public static readonly BindableProperty EventDatesProperty =
            BindableProperty.Create(nameof(EventDates), 
                typeof(List<DateTime>), 
                typeof(CustomCalendar_Day), 
                null, 
                BindingMode.TwoWay, 
                propertyChanged: OnEventDatesChanged);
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

        /// <summary>
        /// Works like EventDates but sets each tile's IsDisabled flag. Disabled tiles cannot become
        /// SelectedDate by tapping.
        /// </summary>
        public static readonly  BindableProperty DisabledDatesProperty =
            BindableProperty.Create(nameof(DisabledDates),
                typeof(List<DateTime>), 
                typeof(CustomCalendar_Day), 
                null, 
                BindingMode.TwoWay,
                propertyChanged: OnDisabledDatesChanged);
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

        /// <summary>
        /// Can highlight several tiles at once, separately from SelectedDate. A later
        /// RefreshSelectedDate clears every highlight except the SelectedDate tile.
        /// </summary>
        public static readonly BindableProperty SelectedDatesProperty =
            BindableProperty.Create(nameof(SelectedDates),
                typeof(List<DateTime>), 
                typeof(CustomCalendar_Day),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnSelectedDatesChanged);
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

        /// <summary>
        /// Controls only whether a tap changes SelectedDate. The tap command still runs when this
        /// is false.
        /// </summary>
        public static readonly BindableProperty IsDateSelectionEnabledProperty =
            BindableProperty.Create(nameof(IsDateSelectionEnabled),
                typeof(bool), 
                typeof(CustomCalendar_Day), 
                true,
                BindingMode.TwoWay);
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

        public List<CustomCalendarMonth> MonthCalendarSource { get; set; }

        /// <summary>
        /// Guards against rebuilding. A successful build sets it to true. Setting it to false from
        /// outside forces a rebuild. BindableObject raises no change event when the value stays the
        /// same, so a failed build that leaves it false does not start another build.
        /// </summary>
        public static readonly BindableProperty HasBeenPopulatedProperty = 
            BindableProperty.Create(nameof(HasBeenPopulated),
                typeof(bool), 
                typeof(CustomCalendar_Day), 
                false,
                BindingMode.TwoWay, 
                propertyChanged: OnHasBeenPopulatedChanged);
        public bool HasBeenPopulated
        {
            get
            {
                return (bool)GetValue(HasBeenPopulatedProperty);
            }
            set
            {
                SetValue(HasBeenPopulatedProperty, value);
            }
        }

        /// <summary>
        /// InitializeComponent loads the markup, which creates the horizontalCollectionView field
        /// that FocusOnDate scrolls.
        /// </summary>
        public CustomCalendar_Day()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the date-list handlers, this one logs the error and then rethrows it, so a
        /// failure reaches whoever set MinDate.
        /// </summary>
        private static void OnMinDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var script = bindable as CustomCalendar_Day;
                if (script != null)
                {
                    script.PopulateCalendar();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Mirrors the MinDate handler: it calls PopulateCalendar, then logs and rethrows any
        /// failure.
        /// </summary>
        private static void OnMaxDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var script = bindable as CustomCalendar_Day;
                if (script != null)
                {
                    script.PopulateCalendar();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The type pattern is false for null, so clearing SelectedDate skips the refresh and
        /// DateChangedCommand.
        /// </summary>
        private static void OnSelectedDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var script = bindable as CustomCalendar_Day;
                if (script != null && newValue is DateTime date)
                {
                    script.RefreshSelectedDate();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// First clears HasEvents on old dates that are missing from the new list, then sets it on
        /// every new date. For example, old {A, B} and new {B, C} clears A and sets B and C. A null
        /// new value does nothing, so the old marks stay.
        /// </summary>
        private static void OnEventDatesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var newEventDates = newValue as List<DateTime>;
                if (newEventDates != null)
                {
                    var script = bindable as CustomCalendar_Day;
                    // Marks are applied only to tiles that already exist. Tiles built later take
                    // their marks when they are created.
                    if (script != null && script.CalendarButtons != null)
                    {
                        var oldDates = oldValue as List<DateTime>;
                        if (oldDates != null)
                        {
                            // The query is lazy and runs during the foreach. It looks up the date
                            // part of each old entry in the new list.
                            var difference = oldDates.Where(x => !newEventDates.Contains(x.Date));
                            foreach (var date in difference)
                            {
                                var calendarButton = script.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
                                if (calendarButton != null)
                                {
                                    calendarButton.HasEvents = false;
                                }
                            }
                        }

                        // Dates that have no tile, such as dates outside MinDate to MaxDate, are
                        // skipped without error.
                        foreach (var date in newEventDates)
                        {
                            var calendarButton = script.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
                            if (calendarButton != null)
                            {
                                calendarButton.HasEvents = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are passed to HandleException and not rethrown, so a bad list does not
                // fail the binding update.
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Same diff as OnEventDatesChanged, but for IsDisabled: old dates missing from the new
        /// list are re-enabled, then every new date is disabled.
        /// </summary>
        private static void OnDisabledDatesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var newDisabledDates = newValue as List<DateTime>;
                if (newDisabledDates != null)
                {
                    var script = bindable as CustomCalendar_Day;
                    if (script != null && script.CalendarButtons != null)
                    {
                        var oldDates = oldValue as List<DateTime>;
                        if (oldDates != null)
                        {
                            var difference = oldDates.Where(x => !newDisabledDates.Contains(x.Date));
                            foreach (var date in difference)
                            {
                                var calendarButton = script.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
                                if (calendarButton != null)
                                {
                                    calendarButton.IsDisabled = false;
                                }
                            }
                        }

                        foreach (var date in newDisabledDates)
                        {
                            var calendarButton = script.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
                            if (calendarButton != null)
                            {
                                calendarButton.IsDisabled = true;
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
        /// Same diff for IsSelected. Changing these flags does not change SelectedDate and does not
        /// run DateChangedCommand.
        /// </summary>
        private static void OnSelectedDatesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var newSelectedDates = newValue as List<DateTime>;
                if (newSelectedDates != null)
                {
                    var script = bindable as CustomCalendar_Day;
                    if (script != null)
                    {
                        var oldDates = oldValue as List<DateTime>;
                        if (oldDates != null)
                        {
                            var difference = oldDates.Where(x => !newSelectedDates.Contains(x.Date));
                            foreach (var date in difference)
                            {
                                var calendarButton = script.CalendarButtons
                                                .Where(x => x.Date == date).FirstOrDefault();
                                if (calendarButton != null)
                                {
                                    calendarButton.IsSelected = false;
                                }
                            }
                        }

                        foreach (var date in newSelectedDates)
                        {
                            var calendarButton = script.CalendarButtons
                                                .Where(x => x.Date == date).FirstOrDefault();
                            if (calendarButton != null)
                            {
                                calendarButton.IsSelected = true;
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
        /// Only a change to false triggers a build. The true that a successful build stores comes
        /// back through this handler and does nothing.
        /// </summary>
        private static void OnHasBeenPopulatedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var script = bindable as CustomCalendar_Day;
            if (script != null && newValue is bool newHasBeenPopulated)
            {
                if (!newHasBeenPopulated)
                {
                    script.PopulateCalendar();
                }
            }
        }

        /// <summary>
        /// Builds only when both bounds are set and no build has succeeded yet. The build's result
        /// is stored in HasBeenPopulated, so a failed build can be retried on a later bound change.
        /// </summary>
        public void PopulateCalendar()
        {
            try
            {
                if (MaxDate != null && 
                    MinDate != null && 
                    !HasBeenPopulated)
                {
                    HasBeenPopulated = PopulateCalendarButtons_Day();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Creates one tile for each day, marks it from EventDates, DisabledDates and
        /// SelectedDates, publishes the list to both sources, then highlights SelectedDate if it is
        /// in range. Returns true on success and false when a bound is missing or an error occurs.
        /// </summary>
        bool PopulateCalendarButtons_Day()
        {
            try
            {
                if (MaxDate == null || MinDate == null)
                {
                    return false;
                }

                // Replaces the list with an empty one first. If the loop throws, CalendarButtons
                // stays empty and HasBeenPopulated stays false.
                CalendarButtons = new List<CustomCalendarButton>();
                List<CustomCalendarButton> list = new List<CustomCalendarButton>();

                // Both bounds are inclusive: MinDate equal to MaxDate gives one tile, and MinDate
                // after MaxDate gives no tiles but still returns true. Each tile keeps MinDate's
                // time of day, because AddDays only moves the day.
                for (var date = MinDate.Value; date <= MaxDate; date = date.AddDays(1))
                {
                    CustomCalendarButton calendarButton = new CustomCalendarButton(date,
                        SelectedDateBackgroundColor,
                        SelectedDateTextColor,
                        DateBackgroundColor,
                        DateTextColor,
                        DisabledDateBackgroundColor,
                        DisabledDateTextColor);
                    // Contains uses exact DateTime equality, so entries whose time of day differs
                    // from the tile's are not marked.
                    if (EventDates != null && EventDates.Contains(date))
                    {
                        calendarButton.HasEvents = true;
                    }
                    if (DisabledDates != null && DisabledDates.Contains(date))
                    {
                        calendarButton.IsDisabled = true;
                    }
                    if (SelectedDates != null && SelectedDates.Contains(date))
                    {
                        calendarButton.IsSelected = true;
                    }
                    list.Add(calendarButton);
                }

                // Assigning the finished list once raises a single PropertyChanged for the
                // complete set of tiles.
                CalendarButtons = list;
                // Every tile is already at or after MinDate, so the strip gets a new list holding
                // the same tile objects. Flags changed later through CalendarButtons therefore
                // show in the strip too.
                HorizontalCalendarSource = CalendarButtons
                                .Where(x => x.Date >= MinDate.Value)
                                .ToList();

                // Highlights the SelectedDate tile without clearing the other highlights and
                // without running DateChangedCommand. Only RefreshSelectedDate does those two
                // things.
                if (SelectedDate != null && SelectedDate.Value >= MinDate && SelectedDate.Value <= MaxDate)
                {
                    var selectedButton = CalendarButtons
                                        .Where(x => x.Date == SelectedDate.Value)
                                        .FirstOrDefault();
                    if (selectedButton != null)
                    {
                        selectedButton.IsSelected = true;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Returning false keeps HasBeenPopulated false, so the next MinDate or MaxDate
                // change tries the build again.
                ExceptionHandler.HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Finds the tapped tile from the sender's BindingContext. Setting SelectedDate here
        /// synchronously runs RefreshSelectedDate and DateChangedCommand before the tap command
        /// runs.
        /// </summary>
        void CalendarButtonTapped(object sender, EventArgs e)
        {
            try
            {
                var view = sender as View;
                if (view != null)
                {
                    var calendarButton = view.BindingContext as CustomCalendarButton;
                    if (calendarButton != null)
                    {
                        // Blank tiles ignore the tap completely: there is no selection change and
                        // no command.
                        if (calendarButton.IsBlank)
                        {
                            return;
                        }

                        // Tapping the tile that is already selected does not reassign
                        // SelectedDate, so DateChangedCommand is not run again.
                        if (IsDateSelectionEnabled && !calendarButton.IsDisabled && !calendarButton.IsSelected)
                        {
                            SelectedDate = calendarButton.Date;
                        }

                        if (CalendarButtonTappedCommand != null)
                        {
                            // Offers the tile to the command first. If CanExecute refuses the
                            // tile, the command gets null instead, if it accepts null.
                            if (CalendarButtonTappedCommand.CanExecute(calendarButton))
                            {
                                CalendarButtonTappedCommand.Execute(calendarButton);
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
        /// Makes the SelectedDate tile the only highlighted one, then reports the new date through
        /// DateChangedCommand.
        /// </summary>
        void RefreshSelectedDate()
        {
            try
            {
                if (SelectedDate == null ||
                    CalendarButtons == null)
                {
                    return;
                }

                // Also clears highlights that came from SelectedDates, so a single selection wins
                // over the multi-date list.
                foreach (var x in CalendarButtons.Where(x => x.Date != SelectedDate && x.IsSelected))
                {
                    x.IsSelected = false;
                }
                var oldSelection = CalendarButtons.Where(x => x.Date == SelectedDate).FirstOrDefault();
                // If no tile carries this exact date, for example because it is outside the range
                // or has a different time of day, the method returns here and DateChangedCommand
                // does not run.
                if (oldSelection == null)
                {
                    return;
                }
                oldSelection.IsSelected = true;

                if (DateChangedCommand != null && DateChangedCommand.CanExecute(SelectedDate))
                {
                    DateChangedCommand.Execute(SelectedDate);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Scrolls the strip so that the tile for the given day is centered. It does nothing if
        /// there is no tile for that day or no build has happened yet.
        /// </summary>
        public void FocusOnDate(DateTimeOffset dateTimeOffset)
        {
            try
            {
                if (HorizontalCalendarSource == null)
                {
                    return;
                }

                // DateTimeOffset.Date is the date part at midnight, so only tiles whose Date has
                // no time of day can match.
                var button = HorizontalCalendarSource.Where(x => x.Date == dateTimeOffset.Date).FirstOrDefault();
                if (button != null)
                {
                    // The strip's children follow HorizontalCalendarSource one for one.
                    var tile = ((Layout<View>)horizontalCollectionView.Content).Children[HorizontalCalendarSource.IndexOf(button)];
                    // The scroll is animated and its task is not awaited, so the method returns
                    // before the scroll finishes.
                    horizontalCollectionView.ScrollToAsync(tile, ScrollToPosition.Center, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
