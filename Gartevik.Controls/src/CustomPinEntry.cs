/*
 * Builds a PIN entry on top of CustomEntry. The constructor sets the keyboard, the masking and
 * MaxLength, and a change to PinLength keeps MaxLength in step. A second TextChanged handler fires
 * the completion command. The base handler stays attached, so CommandTextChanged still sees every
 * keystroke, and the completion handler runs after it.
 */
using System;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.Controls
{
    /// <summary>
    /// Masked numeric entry for a PIN or one-time code of PinLength digits. CommandPinCompleted
    /// runs when the text reaches that length.
    /// </summary>
    public class CustomPinEntry : CustomEntry
    {
        #region Bindable Properties

        public static readonly BindableProperty PinLengthProperty = BindableProperty.Create(nameof(PinLength), typeof(int), typeof(CustomPinEntry), 4, propertyChanged: OnPinLengthChanged);

        public static readonly BindableProperty CommandPinCompletedProperty = BindableProperty.Create(nameof(CommandPinCompleted), typeof(ICommand), typeof(CustomPinEntry), null);

        #endregion

        #region Properties

        /// <summary>
        /// Number of digits of the PIN; the entry takes no more.
        /// </summary>
        public int PinLength
        {
            get => (int)GetValue(PinLengthProperty);
            set => SetValue(PinLengthProperty, value);
        }

        /// <summary>
        /// Run with the PIN once PinLength digits have been typed.
        /// </summary>
        public ICommand CommandPinCompleted
        {
            get => (ICommand)GetValue(CommandPinCompletedProperty);
            set => SetValue(CommandPinCompletedProperty, value);
        }

        #endregion

        #region Constructor

        public CustomPinEntry()
        {
            try
            {
                Keyboard = Keyboard.Numeric;
                IsPassword = true;
                // The property-changed callback does not run for a property's default value, so
                // MaxLength is copied once here. With the default of 4, MaxLength becomes 4.
                MaxLength = PinLength;

                TextChanged -= CustomPinEntry_TextChanged;
                TextChanged += CustomPinEntry_TextChanged;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs only when PinLength is set to a new value. Setting it to 6 sets MaxLength to 6, so
        /// typing stops at six digits.
        /// </summary>
        private static void OnPinLengthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomPinEntry)bindable).MaxLength = (int)newValue;
        }

        private void CustomPinEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The command fires only at exactly PinLength. With 4, typing "123" does nothing
                // and "1234" runs the command. Deleting a digit and typing it again fires the
                // command again.
                if (e.NewTextValue != null && e.NewTextValue.Length == PinLength &&
                    CommandPinCompleted != null && CommandPinCompleted.CanExecute(e.NewTextValue))
                {
                    CommandPinCompleted.Execute(e.NewTextValue);
                }
            }
            catch (Exception ex)
            {
                // Failures from the command are handled here, not thrown back into the entry's
                // TextChanged event.
                ex.HandleException();
            }
        }

        #endregion
    }
}
