/*
 * Numeric entry that keeps a nullable decimal Value in step with its text. While the user types,
 * TextChanged reverts any text that does not parse as a decimal, and a leading minus when
 * PositiveOnly is set. When focus leaves, the text is checked against MinValue and, if
 * CheckMaxValue is set, MaxValue. It is then snapped to MultipleValue, cut to DecimalPlaces and
 * stored in Value, and OnValueChanged and OnValueChangedCommand are raised. Changes to Value or
 * the binding context, and Completed, rewrite the text from Value in "N" format.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Gartevik.Core.Helpers;
using Gartevik.Core.Exceptions;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Gartevik.Core.Services;
using Xamarin.Forms.Xaml;

namespace Gartevik.Controls
{
    public class CustomNumericEntry : CustomEntry
    {
        /// <summary>
        /// Every property defaults to two-way binding, so a Value set by the unfocus handler flows
        /// back to the bound source.
        /// </summary>
        public static readonly BindableProperty DecimalPlacesProperty = BindableProperty.Create("DecimalPlaces", typeof(int), typeof(CustomNumericEntry), 0, BindingMode.TwoWay);
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(decimal), typeof(CustomNumericEntry), 0m, BindingMode.TwoWay);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(decimal?), typeof(CustomNumericEntry), null, BindingMode.TwoWay, null, OnValuePropertyChanged);
        public static readonly BindableProperty WholeNumbersProperty = BindableProperty.Create("WholeNumbers", typeof(int), typeof(CustomNumericEntry), 0, BindingMode.TwoWay);
        public static readonly BindableProperty ShowMessageProperty = BindableProperty.Create("ShowMessage", typeof(bool), typeof(CustomNumericEntry), false, BindingMode.TwoWay);
        public static readonly BindableProperty BreakingNumberRulesIsAllowedProperty = BindableProperty.Create("BreakingNumberRulesIsAllowed", typeof(bool), typeof(CustomNumericEntry), false, BindingMode.TwoWay);
        public static readonly BindableProperty PositiveOnlyProperty = BindableProperty.Create("PositiveOnly", typeof(bool), typeof(CustomNumericEntry), false, BindingMode.TwoWay);
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(decimal?), typeof(CustomNumericEntry), null, BindingMode.TwoWay);
        public static readonly BindableProperty MultipleValueProperty = BindableProperty.Create("MultipleValue", typeof(decimal), typeof(CustomNumericEntry), 0m, BindingMode.TwoWay);
        public static readonly BindableProperty CheckMaxValueProperty = BindableProperty.Create("CheckMaxValue", typeof(bool), typeof(CustomNumericEntry), false, BindingMode.TwoWay);
        public static readonly BindableProperty AllowBlankTextProperty = BindableProperty.Create("AllowBlankText", typeof(bool), typeof(CustomNumericEntry), false, BindingMode.TwoWay);

        /// <summary>
        /// Guard for the TextChanged handler. It is false while an edit is being checked, so the
        /// Text writes that the check itself makes take the handler's early branch instead of being
        /// validated again.
        /// </summary>
        private bool _shouldReactToTextChanged = true;
        public bool ShouldReactToTextChanged { get => _shouldReactToTextChanged; set => _shouldReactToTextChanged = value; }
        /// <summary>
        /// Exceptions go to ExceptionHandler instead of escaping the Value setter.
        /// </summary>
        private static void OnValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var textbox = bindable as CustomNumericEntry;
                if (textbox != null && oldValue != newValue)
                    textbox.RefreshDisplayText();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }



        public int DecimalPlaces { get { return (int)GetValue(DecimalPlacesProperty); } set { SetValue(DecimalPlacesProperty, value); } }
        public decimal MaxValue { get { return (decimal)GetValue(MaxValueProperty); } set { SetValue(MaxValueProperty, value); } }
        public decimal? Value { get { return (decimal?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public int WholeNumbers { get { return (int)GetValue(WholeNumbersProperty); } set { SetValue(WholeNumbersProperty, value); } }
        public bool ShowMessage { get { return (bool)GetValue(ShowMessageProperty); } set { SetValue(ShowMessageProperty, value); } }
        public bool BreakingNumberRulesIsAllowed { get { return (bool)GetValue(BreakingNumberRulesIsAllowedProperty); } set { SetValue(BreakingNumberRulesIsAllowedProperty, value); } }
        public bool PositiveOnly { get { return (bool)GetValue(PositiveOnlyProperty); } set { SetValue(PositiveOnlyProperty, value); } }
        public decimal? MinValue
        {
            get { return (decimal?)GetValue(MinValueProperty); }
            set
            {
                try
                {
                    SetValue(MinValueProperty, value);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public decimal? MultipleValue { get { return (decimal?)GetValue(MultipleValueProperty); } set { SetValue(MultipleValueProperty, value); } }
        public bool CheckMaxValue { get { return (bool)GetValue(CheckMaxValueProperty); } set { SetValue(CheckMaxValueProperty, value); } }
        public bool AllowBlankText { get { return (bool)GetValue(AllowBlankTextProperty); } set { SetValue(AllowBlankTextProperty, value); } }
        public event EventHandler<decimal> OnValueChanged;

        public ICommand OnValueChangedCommand { get { return (ICommand)GetValue(OnValueChangedCommandProperty); } set { SetValue(OnValueChangedCommandProperty, value); } }
        public static BindableProperty OnValueChangedCommandProperty = BindableProperty.Create("OnValueChangedCommand", typeof(ICommand), typeof(CustomNumericEntry), null, BindingMode.TwoWay);

        /// <summary>
        /// MinValue starts at 0. With these defaults, a negative entry such as -3 is nonzero and
        /// below the minimum, so it is reset to 0 on unfocus even though PositiveOnly is false.
        /// </summary>
        public CustomNumericEntry()
        {
            try
            {
                WholeNumbers = -1;
                DecimalPlaces = 0;
                ShowMessage = true;
                BreakingNumberRulesIsAllowed = false;
                HorizontalTextAlignment = TextAlignment.End;
                PositiveOnly = false;
                MinValue = default(decimal);
                MaxValue = decimal.Zero;
                MultipleValue = default(decimal);
                CheckMaxValue = false;
                Keyboard = Keyboard.Numeric;
                AllowBlankText = false;
                SelectAllOnFocus = true;

                Unfocused -= CustomNumericEntry_Unfocused;
                Unfocused += CustomNumericEntry_Unfocused;

                TextChanged -= CustomNumericEntry_TextChanged;
                TextChanged += CustomNumericEntry_TextChanged;

                Completed -= CustomNumericEntry_Completed;
                Completed += CustomNumericEntry_Completed;


                BindingContextChanged -= CustomNumericEntry_BindingContextChanged;
                BindingContextChanged += CustomNumericEntry_BindingContextChanged;


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The "N" format adds group separators for the current culture: 1234.5 with DecimalPlaces
        /// 2 gives 1,234.50 under en-US. decimal.TryParse accepts those separators, so the written
        /// text passes the TextChanged check. A null Value leaves the text as it is.
        /// </summary>
        private void RefreshDisplayText()
        {
            try
            {
                if (Value.HasValue)
                    Text = Value.Value.ToString("N" + DecimalPlaces);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void CustomNumericEntry_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                RefreshDisplayText();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Value is only assigned on unfocus. If Completed arrives while focus is still held, text
        /// typed since the last unfocus is replaced by the stored Value.
        /// </summary>
        private void CustomNumericEntry_Completed(object sender, EventArgs e)
        {
            try
            {
                RefreshDisplayText();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void CustomNumericEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // While the guard is off, a change is undone by writing back the previous text,
                // and nothing is checked.
                if (!ShouldReactToTextChanged)
                {
                    Text = e.OldTextValue;
                    return;
                }

                ShouldReactToTextChanged = false;

                // Empty or all-whitespace text is not checked here; the unfocus handler decides
                // what blank text becomes.
                if (e.NewTextValue != null && e.NewTextValue.Trim().Length > 0)
                {
                    bool isValidInput = true;

                    if (e.NewTextValue.StartsWith("-") && PositiveOnly)
                    {
                        isValidInput = false;
                    }
                    else if (!(e.NewTextValue == "-" || e.NewTextValue == ".") || PositiveOnly)
                    {
                        if (!decimal.TryParse(e.NewTextValue, out decimal value))
                        {
                            isValidInput = false;
                        }

                    }

                    if (!isValidInput)
                        Text = e.OldTextValue;
                }
                // The guard comes back on only after any revert, so the TextChanged event raised
                // by that revert takes the early branch.
                ShouldReactToTextChanged = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }


        /// <summary>
        /// The steps run in a fixed order: blank handling, minimum, maximum, snapping, cutting,
        /// then notification. A failed minimum or maximum check resets the text to zero and
        /// refocuses, without touching Value or raising notifications.
        /// </summary>
        private void CustomNumericEntry_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                string numberFormat = "N" + DecimalPlaces;
                // Only an empty string becomes zero. With AllowBlankText the text stays empty, and
                // the next block skips empty text, so Value is not updated.
                if (!AllowBlankText && Text == string.Empty)
                {
                    Text = 0.ToString(numberFormat);
                }


                if (Text != null && Text.Length > 0)
                {

                    // Zero is exempt from the minimum, so the 0 written for blank text or after a
                    // failed check passes. Example: MinValue 5, DecimalPlaces 2, text 3 shows the
                    // message, becomes 0.00, and focus returns.
                    if (this.MinValue != null && Text.ToDecimal() != 0 && Text.ToDecimal() < this.MinValue)
                    {
                        if (ShowMessage)
                            CoreMessageDialog.Show(Translator.Translate("MSG_MinValueIs").Replace("{0}", this.MinValue.Value.ToString(numberFormat)), "", "OK");

                        Text = "0".ToDecimal().ToString(numberFormat);
                        Focus();
                    }
                    else
                    {
                        // MaxValue is enforced only with CheckMaxValue; its default of 0 would
                        // otherwise reject every positive entry.
                        if (CheckMaxValue)
                        {
                            if (Text.ToDecimal() > MaxValue)
                            {
                                if (ShowMessage)
                                    CoreMessageDialog.Show(Translator.Translate("MSG_MaxValueIs").Replace("{0}", MaxValue.ToString(numberFormat)), "", "OK");

                                Text = "0".ToDecimal().ToString(numberFormat);
                                Focus();

                                return;
                            }
                        }

                        bool valueModified = false;
                        // A zero entry gives a zero quotient and is not snapped. Example:
                        // MultipleValue 5 and entry 12 give 12 / 5 = 2.4, which ToDecimal(0) turns
                        // into a whole number; if that is 2, the text becomes 10.
                        if (MultipleValue != null && MultipleValue > 0)
                        {
                            if ((Text.ToDecimal() / MultipleValue) != 0)
                            {
                                decimal enteredValue = Text.ToDecimal();
                                var snappedValue = (enteredValue / MultipleValue.Value).ToDecimal(0) * MultipleValue.Value;
                                // A snapped value above MaxValue steps down one multiple: with
                                // MaxValue 12 and MultipleValue 5, a snap to 15 becomes 10.
                                if (CheckMaxValue && snappedValue > MaxValue)
                                    snappedValue = snappedValue - MultipleValue.Value;

                                Text = snappedValue.ToString(numberFormat);

                                if (snappedValue != enteredValue && ShowMessage)
                                    valueModified = true;
                            }
                        }


                        // Value is the text cut to DecimalPlaces. If that differs from the full
                        // text, the display is rewritten and the user is told it was rounded. The
                        // typed number is kept first, because setting Value rewrites Text.
                        var typedValue = Text.ToDecimal();
                        Value = Text.ToDecimal(DecimalPlaces);
                        if (Value != typedValue)
                        {
                            Text = Value.Value.ToString(numberFormat);

                            valueModified = true;
                        }

                        // One message covers both snapping and cutting, and shows the final text.
                        if (valueModified && ShowMessage)
                            CoreMessageDialog.Show(Translator.Translate("MSG_ValueHasBeenRounded").Replace("{0}", Text), "", "OK");

                        // The event and the command both receive the committed Value, or 0 if it
                        // is null; the command runs only when CanExecute accepts that value.
                        if (OnValueChanged != null)
                            OnValueChanged(this, Value.GetValueOrDefault(0));

                        if (OnValueChangedCommand != null)
                            if (OnValueChangedCommand.CanExecute(Value.GetValueOrDefault(0)))
                                OnValueChangedCommand.Execute(Value.GetValueOrDefault(0));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
