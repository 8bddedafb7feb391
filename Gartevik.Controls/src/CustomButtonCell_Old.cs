/*
 * Turns a tap on a list cell into a call to a bindable command. The constructor hooks the cell's
 * Tapped event to a private handler. The handler runs CommandTapped only when it is set and its
 * CanExecute accepts CommandTappedParameter, and it passes that same parameter to Execute. Text is
 * a one-way bindable string with no default.
 */
using System;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.Controls
{
    public class CustomButtonCell_Old : ViewCell
    {
        #region Public Properties

        public static BindableProperty CommandTappedProperty = BindableProperty.Create("CommandTapped", typeof(ICommand), typeof(CustomButtonCell_Old), null, BindingMode.OneWay, null, null, null, null, null);
        public ICommand CommandTapped
        {
            get { return (ICommand)GetValue(CommandTappedProperty); }
            set { SetValue(CommandTappedProperty, value); }
        }
        public static BindableProperty CommandTappedParameterProperty = BindableProperty.Create("CommandTappedParameter", typeof(object), typeof(CustomButtonCell_Old), null, BindingMode.OneWay, null, null, null, null, null);
        public object CommandTappedParameter
        {
            get { return GetValue(CommandTappedParameterProperty); }
            set { SetValue(CommandTappedParameterProperty, value); }
        }

        public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(CustomButtonCell_Old), null, BindingMode.OneWay, null, null, null, null, null);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion

        public CustomButtonCell_Old()
        {
            try
            {
                // Removing the handler before adding it leaves exactly one subscription, even if
                // this step runs more than once.
                Tapped -= CustomButtonCell_Tapped;
                Tapped += CustomButtonCell_Tapped;
            }
            catch (Exception e)
            {
                // Construction errors are logged and then rethrown, so whoever creates the cell
                // still sees the failure.
                ExceptionHandler.LogException(e);
                throw e;
            }
        }

        private void CustomButtonCell_Tapped(object sender, EventArgs e)
        {
            try
            {
                // With no command bound, a tap does nothing.
                if (CommandTapped != null && CommandTapped.CanExecute(CommandTappedParameter))
                {
                    CommandTapped.Execute(CommandTappedParameter);
                }
            }
            catch (Exception ex)
            {
                // Errors from the command are handed to the handler here and not rethrown, so a
                // failing command does not escape the Tapped event.
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
