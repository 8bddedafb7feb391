/*
 * Represents one day cell of a calendar as a bindable view model. It holds a date and three state
 * flags, and it formats the date as weekday, day and month strings. The Current* colour properties
 * are worked out from those flags and the six colours given at construction. For that reason, each
 * flag setter raises change notifications for the computed colours as well as for itself. Cells
 * built by the parameterless constructor carry only IsBlank, and CustomCalendarGroup skips them
 * when it reads the month. If date formatting fails, the exception goes to ExceptionHandler and
 * the text shows "N/A".
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.Controls
{
    public class CustomCalendarButton : INotifyPropertyChanged
    {
        #region Private Members
        private bool _isSelected;
        private bool _hasEvents;
        private bool _isDisabled;
        #endregion

        #region Public Members
        public DateTime Date { get; set; }
        /// <summary>
        /// Uses the current culture's abbreviated day name. If formatting throws, the exception is
        /// handed to ExceptionHandler and the cell shows "N/A" instead of failing the binding.
        /// </summary>
        public string WeekDay
        {
            get
            {
                try
                {
                    return Date.ToString("ddd");

                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                    return "N/A";
                }
            }
        }
        /// <summary>
        /// Gives a two-digit day of the month, so the fifth shows as "05". It has the same "N/A"
        /// fallback as WeekDay.
        /// </summary>
        public string Day
        {
            get
            {
                try
                {
                    return Date.ToString("dd");
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                    return "N/A";
                }
            }
        }
        /// <summary>
        /// Gives the abbreviated month name from the current culture.
        /// </summary>
        public string Month
        {
            get
            {
                try
                {
                    return Date.ToString("MMM");
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                    return "N/A";
                }
            }
        }
        /// <summary>
        /// The three Current* colours have no backing field, so these extra notifications are the
        /// only signal that makes bound views recolour. Notifications fire on every set, even when
        /// the value does not change.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                OnPropertyChanged(nameof(CurrentBackgroundColor));
                OnPropertyChanged(nameof(CurrentTextColor));
                OnPropertyChanged(nameof(CurrentEventsColor));
            }
        }
        public bool HasEvents
        {
            get => _hasEvents;
            set
            {
                _hasEvents = value;
                OnPropertyChanged(nameof(HasEvents));
                OnPropertyChanged(nameof(CurrentBackgroundColor));
                OnPropertyChanged(nameof(CurrentTextColor));
                OnPropertyChanged(nameof(CurrentEventsColor));
            }
        }
        /// <summary>
        /// Disabled takes priority over selection in both the background and text colour getters.
        /// </summary>
        public bool IsDisabled
        {
            get => _isDisabled;
            set
            {
                _isDisabled = value;
                OnPropertyChanged(nameof(IsDisabled));
                OnPropertyChanged(nameof(CurrentBackgroundColor));
                OnPropertyChanged(nameof(CurrentTextColor));
                OnPropertyChanged(nameof(CurrentEventsColor));
            }
        }
        /// <summary>
        /// Compares against midnight today, so any time falling today counts as not past; only
        /// earlier calendar days return true. The value is recomputed on each read and raises no
        /// notification of its own.
        /// </summary>
        public bool IsPast
        {
            get => Date < DateTime.Now.Date;
        }
        /// <summary>
        /// The order of priority is disabled, then selected, then plain. A cell that is both
        /// disabled and selected gets DisabledDateBackgroundColor.
        /// </summary>
        public Color CurrentBackgroundColor
        {
            get
            {
                if (IsDisabled)
                    return DisabledDateBackgroundColor;
                if (IsSelected)
                    return SelectedDateBackgroundColor;
                else
                    return DateBackgroundColor;
            }
        }
        public Color CurrentTextColor
        {
            get
            {
                if (IsDisabled)
                    return DisabledDateTextColor;
                if (IsSelected)
                    return SelectedDateTextColor;
                else
                    return DateTextColor;
            }
        }
        /// <summary>
        /// On an unselected cell, the event marker takes the selected background colour. On a
        /// selected cell it matches the text colour, which is DisabledDateTextColor if the cell is
        /// also disabled.
        /// </summary>
        public Color CurrentEventsColor
        {
            get
            {
                if (IsSelected)
                    return CurrentTextColor;
                else
                    return SelectedDateBackgroundColor;
            }
        }
        public Color SelectedDateBackgroundColor { get; set; }
        public Color SelectedDateTextColor { get; set; }
        public Color DateBackgroundColor { get; set; }
        public Color DateTextColor { get; set; }
        public Color DisabledDateBackgroundColor { get; set; }
        public Color DisabledDateTextColor { get; set; }
        public bool IsBlank { get; set; }
        #endregion

        /// <summary>
        /// No handler can have subscribed yet, so the notifications raised by these flag setters
        /// reach no one. IsDisabled keeps its default of false. If anything throws, the exception
        /// goes to ExceptionHandler and the partly built object is still returned.
        /// </summary>
        public CustomCalendarButton(DateTime date, Color selectedDateBackgroundColor, Color selectedDateTextColor, Color dateBackgroundColor, Color dateTextColor, Color disabledDateBackgroundColor, Color disabledDateTextColor)
        {
            try
            {
                Date = date;
                IsSelected = false;
                HasEvents = false;
                SelectedDateBackgroundColor = selectedDateBackgroundColor;
                SelectedDateTextColor = selectedDateTextColor;
                DateBackgroundColor = dateBackgroundColor;
                DateTextColor = dateTextColor;
                DisabledDateBackgroundColor = disabledDateBackgroundColor;
                DisabledDateTextColor = disabledDateTextColor;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
        /// <summary>
        /// Leaves Date at default(DateTime) and every colour at its default value.
        /// </summary>
        public CustomCalendarButton()
        {
            IsBlank = true;
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers run synchronously on the calling thread. With no subscribers, the
        /// null-conditional call does nothing.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
