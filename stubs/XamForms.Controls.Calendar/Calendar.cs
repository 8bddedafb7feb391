// Stand-in for the XamForms.Controls.Calendar package (not served here): only the members Gartevik uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace XamForms.Controls
{
    /// <summary>
    /// A month of day buttons with previous and next month buttons. Tapping a day selects it and
    /// raises <see cref="DateClicked"/>.
    /// </summary>
    public class Calendar : ContentView
    {
        #region Bindable Properties

        /// <summary>Bindable property of <see cref="SelectedDate"/>.</summary>
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((Calendar)bindable).OnSelectedDateChanged((DateTime?)newValue));

        #endregion

        #region Private Members

        private const int Weeks = 6;

        private readonly Label _monthLabel;
        private readonly List<Button> _dayButtons = new List<Button>();
        private readonly DateTime?[] _cellDates = new DateTime?[Weeks * 7];
        private DateTime _month;

        #endregion

        #region Public Properties

        /// <summary>
        /// The selected day, or null when none is. Setting it shows its month and marks the day.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// Raised when a day button is tapped, after <see cref="SelectedDate"/> has been set to it.
        /// </summary>
        public event EventHandler<DateTimeEventArgs> DateClicked;

        #endregion

        /// <summary>
        /// Builds the month grid and shows the current month.
        /// </summary>
        public Calendar()
        {
            var grid = new Grid { ColumnSpacing = 2, RowSpacing = 2 };
            for (int column = 0; column < 7; column++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Row 0: previous month, month name, next month.
            var previousButton = new Button { Text = "<" };
            previousButton.Clicked += (sender, e) => ShowMonth(_month.AddMonths(-1));
            grid.Children.Add(previousButton, 0, 0);

            _monthLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
            grid.Children.Add(_monthLabel, 1, 6, 0, 1);

            var nextButton = new Button { Text = ">" };
            nextButton.Clicked += (sender, e) => ShowMonth(_month.AddMonths(1));
            grid.Children.Add(nextButton, 6, 0);

            // Row 1: the names of the week days, starting with the culture's first day.
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            for (int column = 0; column < 7; column++)
            {
                int day = ((int)format.FirstDayOfWeek + column) % 7;
                grid.Children.Add(new Label { Text = format.AbbreviatedDayNames[day], HorizontalTextAlignment = TextAlignment.Center }, column, 1);
            }

            // Rows 2 to 7: one button for each day cell.
            for (int cell = 0; cell < Weeks * 7; cell++)
            {
                var dayButton = new Button();
                dayButton.Clicked += OnDayClicked;
                _dayButtons.Add(dayButton);
                grid.Children.Add(dayButton, cell % 7, 2 + cell / 7);
            }

            Content = grid;
            ShowMonth(DateTime.Today);
        }

        /// <summary>
        /// Fills the day buttons with the month of <paramref name="date"/>. Cells before the first
        /// and after the last day of the month stay hidden.
        /// </summary>
        private void ShowMonth(DateTime date)
        {
            _month = new DateTime(date.Year, date.Month, 1);
            _monthLabel.Text = _month.ToString("MMMM yyyy", CultureInfo.CurrentCulture);

            int offset = ((int)_month.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            int daysInMonth = DateTime.DaysInMonth(_month.Year, _month.Month);

            for (int cell = 0; cell < _dayButtons.Count; cell++)
            {
                Button dayButton = _dayButtons[cell];
                int day = cell - offset + 1;
                bool inMonth = day >= 1 && day <= daysInMonth;

                dayButton.IsVisible = inMonth;
                _cellDates[cell] = inMonth ? _month.AddDays(day - 1) : (DateTime?)null;
                dayButton.Text = inMonth ? day.ToString(CultureInfo.CurrentCulture) : string.Empty;
            }

            MarkSelectedDate();
        }

        /// <summary>
        /// Shows the selected day's month and marks the day.
        /// </summary>
        private void OnSelectedDateChanged(DateTime? selectedDate)
        {
            if (selectedDate.HasValue && (selectedDate.Value.Year != _month.Year || selectedDate.Value.Month != _month.Month))
                ShowMonth(selectedDate.Value);
            else
                MarkSelectedDate();
        }

        /// <summary>
        /// Draws the selected day's button bold and framed, and every other button plain.
        /// </summary>
        private void MarkSelectedDate()
        {
            DateTime? selectedDate = SelectedDate?.Date;

            for (int cell = 0; cell < _dayButtons.Count; cell++)
            {
                Button dayButton = _dayButtons[cell];
                bool isSelected = selectedDate.HasValue && _cellDates[cell] == selectedDate.Value;

                dayButton.FontAttributes = isSelected ? FontAttributes.Bold : FontAttributes.None;
                dayButton.BorderWidth = isSelected ? 2 : 0;
            }
        }

        /// <summary>
        /// Selects the tapped day and raises <see cref="DateClicked"/>.
        /// </summary>
        private void OnDayClicked(object sender, EventArgs e)
        {
            DateTime? date = _cellDates[_dayButtons.IndexOf((Button)sender)];
            if (!date.HasValue)
                return;

            SelectedDate = date;
            DateClicked?.Invoke(this, new DateTimeEventArgs { DateTime = date.Value });
        }
    }
}
