/*
 * A Xamarin.Forms calendar view that turns the MinDate..MaxDate range into CustomCalendarButton
 * items. With Type Day it builds a flat list of days; with Type Month it builds Monday-first month
 * groups and sets them as verticalCollectionView's items. Building runs through PopulateCalendar,
 * which the MinDate, MaxDate and Type callbacks trigger and which waits until all three are set;
 * HasBeenPopulated then blocks rebuilds until Type changes again. After each build the EventDates,
 * DisabledDates and SelectedDates lists are replayed onto the new buttons, and later changes to
 * those lists are applied as diffs against CalendarButtons. Taps set SelectedDate, whose callback
 * moves the selection mark and runs DateChangedCommand, and then run CalendarButtonTappedCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomCalendarHorizontal : ContentView
	{
		#region Properties
		List<CustomCalendarButton> _calendarButtons = new List<CustomCalendarButton>();
		/// <summary>
		/// The list every date-based update searches (selection, events, disabled marks). In Day
		/// mode it holds all generated day buttons; in Month mode it holds the non-blank buttons of
		/// all months. The setter only swaps the reference and raises PropertyChanged, so adding to
		/// the list raises nothing.
		/// </summary>
		public List<CustomCalendarButton> CalendarButtons
		{
			get => _calendarButtons;
			set
			{
				_calendarButtons = value;

				OnPropertyChanged(nameof(CalendarButtons));
			}
		}

		List<CustomCalendarButton> _horizontalCalendarSource = new List<CustomCalendarButton>();
		/// <summary>
		/// The Day-mode button list that FocusOnDate searches. PopulateCalendarButtons_Day fills
		/// it, and Month mode leaves it unchanged.
		/// </summary>
		public List<CustomCalendarButton> HorizontalCalendarSource
		{
			get => _horizontalCalendarSource;
			set
			{
				_horizontalCalendarSource = value;

				OnPropertyChanged(nameof(HorizontalCalendarSource));
			}
		}

		public List<CustomCalendarMonth> MonthCalendarSource { get; set; }
		#endregion

		#region BindableProperties
		#region DateChangedCommand
		/// <summary>
		/// Run by RefreshSelectedDate with the new SelectedDate, but only when a button with
		/// exactly that date exists and CanExecute allows it.
		/// </summary>
		public static readonly BindableProperty DateChangedCommandProperty = BindableProperty.Create(
			nameof(DateChangedCommand),
			typeof(ICommand),
			typeof(CustomCalendarHorizontal),
			propertyChanged: null);

		public ICommand DateChangedCommand
		{
			get => (ICommand)GetValue(DateChangedCommandProperty);
			set => SetValue(DateChangedCommandProperty, value);
		}
		#endregion

		#region CalendarButtonCommand
		/// <summary>
		/// Run on every tap of a non-blank button, whether or not the tap changed SelectedDate.
		/// </summary>
		public static readonly BindableProperty CalendarButtonTappedCommandProperty = BindableProperty.Create(
			nameof(CalendarButtonTappedCommand),
			typeof(ICommand),
			typeof(CustomCalendarHorizontal),
			propertyChanged: null);

		public ICommand CalendarButtonTappedCommand
		{
			get => (ICommand)GetValue(CalendarButtonTappedCommandProperty);
			set => SetValue(CalendarButtonTappedCommandProperty, value);
		}
		#endregion

		#region MinDateProperty
		/// <summary>
		/// A change triggers PopulateCalendar. Once HasBeenPopulated is true, later MinDate or
		/// MaxDate changes leave the existing buttons as they are until a Type change clears the
		/// flag.
		/// </summary>
		public static readonly BindableProperty MinDateProperty = BindableProperty.Create(
			nameof(MinDate),
			typeof(DateTime?),
			typeof(CustomCalendarHorizontal),
			propertyChanged: OnMinDatePropertyChanged);

		/// <summary>
		/// Logs through LogException and rethrows, where the Type and list handlers only call
		/// HandleException.
		/// </summary>
		static void OnMinDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			try
			{
				(bindable as CustomCalendarHorizontal)?.PopulateCalendar();
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		public DateTime? MinDate
		{
			get => (DateTime?)GetValue(MinDateProperty);
			set => SetValue(MinDateProperty, value);
		}
		#endregion

		#region MaxDateProperty
		/// <summary>
		/// Same rebuild rule as MinDate. In Day mode the range is inclusive; in Month mode only the
		/// month of MaxDate matters.
		/// </summary>
		public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(
			nameof(MaxDate),
			typeof(DateTime?),
			typeof(CustomCalendarHorizontal),
			propertyChanged: OnMaxDatePropertyChanged);

		static void OnMaxDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			try
			{
				(bindable as CustomCalendarHorizontal)?.PopulateCalendar();
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		public DateTime? MaxDate
		{
			get => (DateTime?)GetValue(MaxDateProperty);
			set => SetValue(MaxDateProperty, value);
		}
		#endregion

		#region ColorProperties
		/// <summary>
		/// The six colour properties are read only when the Populate methods construct buttons, so
		/// changing one after population affects no existing button until the calendar is rebuilt.
		/// </summary>
		public static readonly BindableProperty SelectedDateBackgroundColorProperty = BindableProperty.Create(
				nameof(SelectedDateBackgroundColor),
				typeof(Color),
				typeof(CustomCalendarHorizontal),
				Color.Accent);

		public Color SelectedDateBackgroundColor
		{
			get => (Color)GetValue(SelectedDateBackgroundColorProperty);
			set => SetValue(SelectedDateBackgroundColorProperty, value);
		}

		public static readonly BindableProperty SelectedDateTextColorProperty = BindableProperty.Create(
				nameof(SelectedDateTextColor),
				typeof(Color),
				typeof(CustomCalendarHorizontal),
				Color.Black);

		public Color SelectedDateTextColor
		{
			get => (Color)GetValue(SelectedDateTextColorProperty);
			set => SetValue(SelectedDateTextColorProperty, value);
		}

		public static readonly BindableProperty DateBackgroundColorProperty = BindableProperty.Create(
				nameof(DateBackgroundColor),
				typeof(Color),
				typeof(CustomCalendarHorizontal),
				Color.White);

		public Color DateBackgroundColor
		{
			get => (Color)GetValue(DateBackgroundColorProperty);
			set => SetValue(DateBackgroundColorProperty, value);
		}

		public static readonly BindableProperty DateTextColorProperty = BindableProperty.Create(
				nameof(DateTextColor),
				typeof(Color),
				typeof(CustomCalendarHorizontal),
				Color.Black);

		public Color DateTextColor
		{
			get => (Color)GetValue(DateTextColorProperty);
			set => SetValue(DateTextColorProperty, value);
		}

		public static readonly BindableProperty DisabledDateBackgroundColorProperty = BindableProperty.Create(
			nameof(DisabledDateBackgroundColor),
			typeof(Color),
			typeof(CustomCalendarHorizontal),
			Color.Black);

		public Color DisabledDateBackgroundColor
		{
			get => (Color)GetValue(DisabledDateBackgroundColorProperty);
			set => SetValue(DisabledDateBackgroundColorProperty, value);
		}

		public static readonly BindableProperty DisabledDateTextColorProperty = BindableProperty.Create(
			nameof(DisabledDateTextColor),
			typeof(Color),
			typeof(CustomCalendarHorizontal),
			Color.White);

		public Color DisabledDateTextColor
		{
			get => (Color)GetValue(DisabledDateTextColorProperty);
			set => SetValue(DisabledDateTextColorProperty, value);
		}
		#endregion

		#region SelectedDateProperty
		public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(
			nameof(SelectedDate),
			typeof(DateTime?),
			typeof(CustomCalendarHorizontal),
			propertyChanged: OnSelectedDatePropertyChanged);

		/// <summary>
		/// Only a non-null DateTime triggers RefreshSelectedDate. Setting SelectedDate to null
		/// leaves whichever button is selected still marked.
		/// </summary>
		static void OnSelectedDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			try
			{
				if (bindable is CustomCalendarHorizontal sender)
				{
					if (newValue is DateTime selectedDate)
					{
						sender.RefreshSelectedDate();
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		public DateTime? SelectedDate
		{
			get => (DateTime?)GetValue(SelectedDateProperty);
			set => SetValue(SelectedDateProperty, value);
		}
		#endregion

		#region TypeProperty
		public static readonly BindableProperty TypeProperty = BindableProperty.Create(
			nameof(Type),
			typeof(CalendarView?),
			typeof(CustomCalendarHorizontal),
			propertyChanged: OnCalendarTypeChanged);

		/// <summary>
		/// Clears HasBeenPopulated before calling PopulateCalendar so the new layout is built even
		/// after an earlier population. The rebuild still happens only when MinDate and MaxDate are
		/// set.
		/// </summary>
		static void OnCalendarTypeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			try
			{
				if (bindable is CustomCalendarHorizontal sender)
				{
					sender.HasBeenPopulated = false;
					sender.PopulateCalendar();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		public CalendarView? Type
		{
			get => (CalendarView?)GetValue(TypeProperty);
			set => SetValue(TypeProperty, value);
		}
		#endregion

		#region EventDatesProperty
		public static readonly BindableProperty EventDatesProperty = BindableProperty.Create(
			nameof(EventDates),
			typeof(List<DateTime>),
			typeof(CustomCalendarHorizontal),
			propertyChanged: OnEventDatesChanged);

		/// <summary>
		/// Old dates missing from the new list lose HasEvents, then every new date gains it. For
		/// example, old {1st, 2nd, 3rd} and new {2nd, 4th} clear the 1st and 3rd and set the 2nd
		/// and 4th. A null new list does nothing, so removing all marks needs an empty list.
		/// Buttons match only on exact DateTime equality, time of day included.
		/// </summary>
		static void OnEventDatesChanged(BindableObject bindable, object oldValue, object newValue)
		{
			try
			{
				if (newValue is List<DateTime> newDates)
				{
					if (bindable is CustomCalendarHorizontal sender && sender.CalendarButtons != null)
					{
						if (oldValue is List<DateTime> oldDates)
						{
							foreach (var date in oldDates.Where(x => !newDates.Contains(x.Date)))
							{
								var button = sender.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
								if (button != null)
								{
									button.HasEvents = false;
								}
							}
						}

						foreach (var date in newDates)
						{
							var button = sender.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
							if (button != null)
							{
								button.HasEvents = true;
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

		public List<DateTime> EventDates
		{
			get => (List<DateTime>)GetValue(EventDatesProperty);
			set => SetValue(EventDatesProperty, value);
		}
		#endregion

		#region DisabledDatesProperty
		public static readonly BindableProperty DisabledDatesProperty = BindableProperty.Create(
			nameof(DisabledDates),
			typeof(List<DateTime>),
			typeof(CustomCalendarHorizontal),
			propertyChanged: OnDisabledDatesChanged);

		/// <summary>
		/// Same two-pass diff as OnEventDatesChanged, applied to IsDisabled. It adds to the IsPast
		/// disabling done in Month mode, and its clearing pass can re-enable a past day that an
		/// earlier list had named.
		/// </summary>
		static void OnDisabledDatesChanged(BindableObject bindable, object oldValue, object newValue)
		{
			try
			{
				if (newValue is List<DateTime> newDates)
				{
					if (bindable is CustomCalendarHorizontal sender && sender.CalendarButtons != null)
					{
						if (oldValue is List<DateTime> oldDates)
						{
							foreach (var date in oldDates.Where(x => !newDates.Contains(x.Date)))
							{
								var button = sender.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
								if (button != null)
								{
									button.IsDisabled = false;
								}
							}
						}

						foreach (var date in newDates)
						{
							var button = sender.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
							if (button != null)
							{
								button.IsDisabled = true;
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

		public List<DateTime> DisabledDates
		{
			get => (List<DateTime>)GetValue(DisabledDatesProperty);
			set => SetValue(DisabledDatesProperty, value);
		}
		#endregion

		#region SelectedDatesProperty
		public static readonly BindableProperty SelectedDatesProperty = BindableProperty.Create(
			nameof(SelectedDates),
			typeof(List<DateTime>),
			typeof(CustomCalendarHorizontal),
			propertyChanged: OnSelectedDatesChanged);

		/// <summary>
		/// Same diff applied to IsSelected. It never changes SelectedDate, and a later
		/// RefreshSelectedDate deselects every button whose date differs from SelectedDate,
		/// including these.
		/// </summary>
		static void OnSelectedDatesChanged(BindableObject bindable, object oldValue, object newValue)
		{
			try
			{
				if (newValue is List<DateTime> newDates)
				{
					if (bindable is CustomCalendarHorizontal sender)
					{
						if (oldValue is List<DateTime> oldDates)
						{
							foreach (var date in oldDates.Where(x => !newDates.Contains(x.Date)))
							{
								var button = sender.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
								if (button != null)
								{
									button.IsSelected = false;
								}
							}
						}

						foreach (var date in newDates)
						{
							var button = sender.CalendarButtons.Where(x => x.Date == date).FirstOrDefault();
							if (button != null)
							{
								button.IsSelected = true;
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

		public List<DateTime> SelectedDates
		{
			get => (List<DateTime>)GetValue(SelectedDatesProperty);
			set => SetValue(SelectedDatesProperty, value);
		}
		#endregion

		#region IsDateSelectionEnabledProperty
		/// <summary>
		/// When false, taps still run CalendarButtonTappedCommand but never change SelectedDate.
		/// </summary>
		public static readonly BindableProperty IsDateSelectionEnabledProperty = BindableProperty.Create(
					nameof(IsDateSelectionEnabled),
					typeof(bool),
					typeof(CustomCalendarHorizontal),
					true);

		public bool IsDateSelectionEnabled
		{
			get => (bool)GetValue(IsDateSelectionEnabledProperty);
			set => SetValue(IsDateSelectionEnabledProperty, value);
		}
		#endregion
		#endregion

		/// <summary>
		/// Stops PopulateCalendar from rebuilding an already built calendar. Only
		/// OnCalendarTypeChanged resets it, and it stays false when a Populate method fails.
		/// </summary>
		public bool HasBeenPopulated { get; set; }

		public CustomCalendarHorizontal()
		{
			try
			{
				InitializeComponent();

				// Removing the handler before adding it keeps exactly one subscription.
				PropertyChanged -= CustomCalendarHorizontal_PropertyChanged;
				PropertyChanged += CustomCalendarHorizontal_PropertyChanged;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		/// <summary>
		/// Reacts to Type changes on the view's own PropertyChanged event: in Day mode it centres
		/// horizontalCollectionView on the selected button. Because the method is async void,
		/// control returns to the caller at the await, and the scroll runs about 200 ms later on
		/// the main thread. The posted action has its own catch because the outer try no longer
		/// encloses it.
		/// </summary>
		async void CustomCalendarHorizontal_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				if (e.PropertyName == nameof(Type))
				{
					if (Type == CalendarView.Day)
					{
						var selectedCalendarButton = CalendarButtons.Where(x => x.IsSelected).FirstOrDefault();
						if (selectedCalendarButton != null)
						{
							await Task.Delay(200);

							Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
							{
								try
								{	
									horizontalCollectionView.ScrollTo(selectedCalendarButton, null, ScrollToPosition.Center, true);
								}
								catch (Exception ex)
								{
									ExceptionHandler.HandleException(ex);
								}
							});
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		public void PopulateCalendar()
		{
			try
			{
				// Nothing happens until MinDate, MaxDate and Type are all set, so the order in
				// which bindings arrive does not matter. A CalendarView value other than Day or
				// Month leaves HasBeenPopulated false.
				if (MaxDate != null && MinDate != null && Type != null && !HasBeenPopulated)
				{
					switch (Type)
					{
						case CalendarView.Day:
							HasBeenPopulated = PopulateCalendarButtons_Day();
							break;
						case CalendarView.Month:
							HasBeenPopulated = PopulateCalendarButtons_Month();
							break;
					}

					if (HasBeenPopulated)
					{
						// Replays the current list properties onto the fresh buttons. A null old
						// value skips the clearing pass, so only marks are added. SelectedDates
						// runs last, after the Day builder may already have marked SelectedDate.
						OnEventDatesChanged(this, null, EventDates);
						OnDisabledDatesChanged(this, null, DisabledDates);
						OnSelectedDatesChanged(this, null, SelectedDates);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		/// <summary>
		/// Steps from MinDate by whole days, keeping MinDate's time of day, while the date is not
		/// past MaxDate. For example, MinDate the 10th at 09:00 and MaxDate the 12th at 08:00 give
		/// buttons for the 10th and 11th at 09:00, because the 12th at 09:00 exceeds MaxDate. A
		/// MinDate after MaxDate yields no buttons but still returns true.
		/// </summary>
		bool PopulateCalendarButtons_Day()
		{
			try
			{
				if (MaxDate == null || MinDate == null)
				{
					return false;
				}

				// CalendarButtons is emptied first, raising one change notification, and is
				// replaced by the full list after the loop with a second.
				CalendarButtons = new List<CustomCalendarButton>();
				var tempCalendarButtons = new List<CustomCalendarButton>();

				for (var date = MinDate.Value; date <= MaxDate; date = date.AddDays(1))
				{
					var calendarButton = new CustomCalendarButton(
						date,
						SelectedDateBackgroundColor,
						SelectedDateTextColor,
						DateBackgroundColor,
						DateTextColor,
						DisabledDateBackgroundColor,
						DisabledDateTextColor);

					tempCalendarButtons.Add(calendarButton);
				}

				CalendarButtons = tempCalendarButtons;

				// Every generated date is at or after MinDate, so this copies all buttons into a
				// separate list.
				HorizontalCalendarSource = CalendarButtons.Where(x => x.Date >= MinDate.Value).ToList();

				// Only a SelectedDate equal to one of the generated dates, time part included, is
				// marked; any other leaves the days unselected.
				if (SelectedDate != null && SelectedDate.Value >= MinDate && SelectedDate.Value <= MaxDate)
				{
					var selectedButton = CalendarButtons.Where(x => x.Date == SelectedDate.Value).FirstOrDefault();
					if (selectedButton != null)
					{
						selectedButton.IsSelected = true;
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
				return false;
			}
		}

		/// <summary>
		/// Builds one CustomCalendarGroup per calendar month, from MinDate's month through
		/// MaxDate's month. Each group is a Monday-first grid of blank lead-in buttons followed by
		/// every day of the month. Days in the first and last month that fall outside
		/// MinDate..MaxDate are created too, and only IsPast disables any of them.
		/// </summary>
		bool PopulateCalendarButtons_Month()
		{
			try
			{
				if (MaxDate == null || MinDate == null)
				{
					return false;
				}

				// Widens the range to whole months, from the first day of MinDate's month to the
				// last day of MaxDate's month, both at midnight. For example, MinDate in March and
				// MaxDate in May give March 1 to May 31, so the loop runs for March, April and
				// May.
				var localMinDate = new DateTime(MinDate.Value.Date.Year, MinDate.Value.Date.Month, 1);
				var localMaxDate = new DateTime(MaxDate.Value.Date.Year, MaxDate.Value.Date.Month, 1).AddMonths(1).AddDays(-1);

				var startDate = localMinDate;
				var calendarGroups = new List<CustomCalendarGroup>();
				while (startDate < localMaxDate)
				{
					var calendarButtons = new List<CustomCalendarButton>();

					var gridStartDate = startDate;
					var gridEndDate = startDate.AddMonths(1).AddDays(-1);

					// The number of blank cells before the 1st, so the grid starts on a Monday:
					// the days from Monday to the 1st's weekday. A month starting on a Wednesday
					// gets 2 (Monday and Tuesday); one starting on a Sunday gets 6.
					var prependDays = 0;
					switch (startDate.DayOfWeek)
					{
						case DayOfWeek.Monday:
							prependDays = 0;
							break;
						case DayOfWeek.Tuesday:
							prependDays = 1;
							break;
						case DayOfWeek.Wednesday:
							prependDays = 2;
							break;
						case DayOfWeek.Thursday:
							prependDays = 3;
							break;
						case DayOfWeek.Friday:
							prependDays = 4;
							break;
						case DayOfWeek.Saturday:
							prependDays = 5;
							break;
						case DayOfWeek.Sunday:
							prependDays = 6;
							break;
					}
					gridStartDate = gridStartDate.AddDays(-prependDays);

					// Lead-in cells carry the previous month's dates but are flagged IsBlank. Taps
					// ignore them, and they are left out of CalendarButtons.
					for (; gridStartDate < startDate; gridStartDate = gridStartDate.AddDays(1))
					{
						var calendarButton = new CustomCalendarButton(
						gridStartDate,
						SelectedDateBackgroundColor,
						SelectedDateTextColor,
						DateBackgroundColor,
						DateTextColor,
						DisabledDateBackgroundColor,
						DisabledDateTextColor);
						calendarButton.IsBlank = true;

						calendarButtons.Add(calendarButton);
					}

					// gridStartDate carries on from the 1st after the lead-in loop. No trailing
					// blanks are added after the month's last day.
					for (; gridStartDate <= gridEndDate; gridStartDate = gridStartDate.AddDays(1))
					{
						var calendarButton = new CustomCalendarButton(
						gridStartDate,
						SelectedDateBackgroundColor,
						SelectedDateTextColor,
						DateBackgroundColor,
						DateTextColor,
						DisabledDateBackgroundColor,
						DisabledDateTextColor);
						if (calendarButton.IsPast)
							calendarButton.IsDisabled = true;

						calendarButtons.Add(calendarButton);
					}

					calendarGroups.Add(new CustomCalendarGroup(calendarButtons));

					startDate = startDate.AddMonths(1);
				}

				// Only real days go into CalendarButtons. A lead-in cell shares its date with a
				// real day of the previous group, or falls before the range in the first group, so
				// filtering keeps date lookups on real days.
				CalendarButtons = calendarGroups.SelectMany(x => x).Where(x => !x.IsBlank).ToList();

				verticalCollectionView.ItemsSource = calendarGroups;

				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
				return false;
			}
		}

		/// <summary>
		/// Reads the tapped button from the sender view's BindingContext. Selection changes only
		/// when selection is enabled and the button is neither disabled nor already selected.
		/// Assigning SelectedDate then runs OnSelectedDatePropertyChanged and RefreshSelectedDate.
		/// The command is tried with the button as parameter first and falls back to null if
		/// CanExecute rejects the button.
		/// </summary>
		void CalendarButtonTapped(object sender, EventArgs e)
		{
			try
			{
				if (sender is View view && view.BindingContext is CustomCalendarButton calendarButton)
				{
					if (calendarButton.IsBlank)
					{
						return;
					}

					if (IsDateSelectionEnabled && !calendarButton.IsDisabled && !calendarButton.IsSelected)
					{
						SelectedDate = calendarButton.Date;
					}

					if (CalendarButtonTappedCommand != null)
					{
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
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		/// <summary>
		/// Keeps a single selected button matching SelectedDate: every other selected button is
		/// cleared, including ones marked through SelectedDates, and then the match is marked. If
		/// no button has exactly that DateTime, the old marks are still cleared, but nothing is
		/// marked and DateChangedCommand is not run.
		/// </summary>
		void RefreshSelectedDate()
		{
			try
			{
				if (!SelectedDate.HasValue || CalendarButtons == null)
				{
					return;
				}

				foreach (var calendarButton in CalendarButtons.Where(x => x.Date != SelectedDate && x.IsSelected))
				{
					calendarButton.IsSelected = false;
				}

				var newCalendarButton = CalendarButtons.Where(x => x.Date == SelectedDate).FirstOrDefault();
				if (newCalendarButton == null)
				{
					return;
				}

				newCalendarButton.IsSelected = true;

				if (DateChangedCommand == null)
				{
					return;
				}
				// The command receives the nullable SelectedDate, which boxes to a plain DateTime
				// because it has a value here.
				if (DateChangedCommand.CanExecute(SelectedDate))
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
		/// Acts only in Day mode, centring horizontalCollectionView on the button whose Date equals
		/// dateTimeOffset.Date exactly. That value is the offset's own clock date at midnight, not
		/// converted to local time. Buttons built from a MinDate with a time of day therefore never
		/// match, and no scroll happens.
		/// </summary>
		public void FocusOnDate(DateTimeOffset dateTimeOffset)
		{
			try
			{
				if (Type == CalendarView.Day)
				{
					if (HorizontalCalendarSource == null)
					{
						return;
					}

					var calendarButton = HorizontalCalendarSource.Where(x => x.Date == dateTimeOffset.Date).FirstOrDefault();

					if (calendarButton == null)
					{
						return;
					}

					horizontalCollectionView.ScrollTo(calendarButton, null, ScrollToPosition.Center, true);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}
	}
}
