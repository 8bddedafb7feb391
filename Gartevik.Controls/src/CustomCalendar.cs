/*
 * Extends a calendar so that it starts on today's date and forwards each clicked date to a
 * bindable command. The constructor sets SelectedDate and hooks DateClicked to a private handler.
 * The handler gives the clicked date to both CanExecute and Execute. Errors in either step are
 * logged and then rethrown.
 */
using System;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using XamForms.Controls;

namespace Gartevik.Controls
{
    public class CustomCalendar : Calendar
    {
        #region Public Properties

        public static readonly BindableProperty DateChangedCommandProperty = BindableProperty.Create("DateChangedCommand", typeof(ICommand), typeof(CustomCalendar), null, BindingMode.OneWay, null, null, null, null, null);
        public ICommand DateChangedCommand
        {
            get { return (ICommand)GetValue(DateChangedCommandProperty); }
            set { SetValue(DateChangedCommandProperty, value); }
        }

        #endregion

        public CustomCalendar()
        {
            try
            {
                // Date drops the time of day, so a cell created at 14:30 selects 00:00 of that
                // same local day.
                SelectedDate = DateTime.Now.Date;

                DateClicked -= CustomCalendar_DateClicked;
                DateClicked += CustomCalendar_DateClicked;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private void CustomCalendar_DateClicked(object sender, DateTimeEventArgs e)
        {
            try
            {
                // The command decides from the clicked date whether to run, and it runs with that
                // same date.
                if (DateChangedCommand != null && DateChangedCommand.CanExecute(e.DateTime))
                {
                    DateChangedCommand.Execute(e.DateTime);
                }
            }
            catch (Exception ex)
            {
                // Command failures are logged and then rethrown to whatever raised DateClicked.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
