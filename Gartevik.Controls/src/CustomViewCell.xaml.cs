/*
 * A table cell shows a label and a text value. When tapped, it can run a command and then open a
 * text or date prompt. The chosen value is written back into Text and Value and passed to a second
 * command. All state lives in bindable properties, and Text is two-way so prompt results flow back
 * to the bound source. If the binding context is a ViewModelBase and prompting is enabled, the
 * view model is marked busy for the whole tap, so taps that arrive while a prompt is open are
 * ignored.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.Controls
{
    [global::Xamarin.Forms.Xaml.XamlCompilation (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CustomViewCell : ViewCell
    {
        /// <summary>
        /// Label is shown in both the text prompt and the date prompt.
        /// </summary>
        public static BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(CustomViewCell));

        public string Label
        {
            get => (string) GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Text is two-way so that values assigned by the tap handler reach the bound source;
        /// OnTextChanged is the change callback.
        /// </summary>
        public static BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomViewCell), null, BindingMode.TwoWay,
                null, OnTextChanged);

        /// <summary>
        /// The masked label binds to TextPassword, which is computed and has no change notification
        /// of its own, so a Text change must raise it by hand while IsPassword is set. When Text
        /// becomes null the notice is raised too, so the mask clears.
        /// </summary>
        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var cell = (CustomViewCell) bindable;
                if (cell != null)
                {
                    // When IsPassword is false no extra notice is raised, because the unmasked
                    // label reads Text directly.
                    if (cell.IsPassword)
                        cell.OnPropertyChanged(nameof(TextPassword));
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Any non-empty Text gives the same ten asterisks, so the mask does not reveal the length:
        /// "ab" and "abcdefgh" both show ten. Null or empty Text gives an empty string.
        /// </summary>
        public string TextPassword
        {
            get
            {
                if (!string.IsNullOrEmpty(Text))
                    return "**********";
                return string.Empty;
            }
        }

        /// <summary>
        /// CommandTapped runs before any prompt opens, with CommandTappedParameter, and only if
        /// CanExecute allows it.
        /// </summary>
        public static BindableProperty CommandTappedProperty =
            BindableProperty.Create(nameof(CommandTapped), typeof(ICommand), typeof(CustomViewCell));

        public ICommand CommandTapped
        {
            get => (ICommand) GetValue(CommandTappedProperty);
            set => SetValue(CommandTappedProperty, value);
        }

        public static BindableProperty CommandTappedParameterProperty =
            BindableProperty.Create(nameof(CommandTappedParameter), typeof(object), typeof(CustomViewCell));

        public object CommandTappedParameter
        {
            get => GetValue(CommandTappedParameterProperty);
            set => SetValue(CommandTappedParameterProperty, value);
        }

        public static BindableProperty InputTypeProperty = BindableProperty.Create(nameof(InputType),
            typeof(InputType), typeof(CustomViewCell), InputType.Default);

        public InputType InputType
        {
            get => (InputType) GetValue(InputTypeProperty);
            set => SetValue(InputTypeProperty, value);
        }

        /// <summary>
        /// Defaults to true. When false, a tap only runs CommandTapped and never touches the view
        /// model's IsBusy flag.
        /// </summary>
        public static BindableProperty IsPromptEnabledProperty = BindableProperty.Create(nameof(IsPromptEnabled),
            typeof(bool), typeof(CustomViewCell), true);

        public bool IsPromptEnabled
        {
            get => (bool) GetValue(IsPromptEnabledProperty);
            set => SetValue(IsPromptEnabledProperty, value);
        }

        public static BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword),
            typeof(bool), typeof(CustomViewCell), false);

        public bool IsPassword
        {
            get => (bool) GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        /// <summary>
        /// Receives a string in both prompt kinds: the typed text, or the formatted date text
        /// rather than the DateTime.
        /// </summary>
        public static BindableProperty CommandValueChangedProperty = BindableProperty.Create(
            nameof(CommandValueChanged), typeof(ICommand),
            typeof(CustomViewCell));

        public ICommand CommandValueChanged
        {
            get => (ICommand) GetValue(CommandValueChangedProperty);
            set => SetValue(CommandValueChangedProperty, value);
        }

        /// <summary>
        /// No default is given here, so the constructor sets Text explicitly.
        /// </summary>
        public static BindableProperty PromptTypeProperty = BindableProperty.Create(nameof(PromptType),
            typeof(CustomViewCellPromptType), typeof(CustomViewCell));

        public CustomViewCellPromptType PromptType
        {
            get => (CustomViewCellPromptType) GetValue(PromptTypeProperty);
            set => SetValue(PromptTypeProperty, value);
        }

        /// <summary>
        /// Holds a string after a text prompt and a DateTime after a date prompt. A date prompt
        /// reads it back as its starting value.
        /// </summary>
        public static BindableProperty ValueProperty = BindableProperty.Create(nameof(Value),
            typeof(object), typeof(CustomViewCell));

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public CustomViewCell()
        {
            try
            {
                InitializeComponent();
                PromptType = CustomViewCellPromptType.Text;
                // Removing before adding keeps a single subscription, so one tap opens one prompt.
                this.Tapped -= CustomViewCell_Tapped;
                this.Tapped += CustomViewCell_Tapped;
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        /// <summary>
        /// The handler is async void, so every exception is caught here, since none can reach a
        /// caller.
        /// </summary>
        private async void CustomViewCell_Tapped(object sender, EventArgs e)
        {
            ViewModelBase VM = null;
            // If the bound view model is already busy, for example because a prompt from an
            // earlier tap is still open, the tap is dropped.
            if (this.BindingContext is ViewModelBase vm)
            {
                VM = vm;
                if (VM != null)
                {
                    if (VM.IsBusy)
                        return;
                }
            }
            try
            {
                if (VM != null)
                    if (IsPromptEnabled)
                        VM.IsBusy = true;

                if (CommandTapped != null)
                    if (CommandTapped.CanExecute(CommandTappedParameter))
                        CommandTapped.Execute(CommandTappedParameter);

                if (IsPromptEnabled)
                {
                    switch (PromptType)
                    {
                        case CustomViewCellPromptType.Text:
                            // Label and the current Text are passed to the prompt, and InputType
                            // is passed along with them. A null result leaves Text, Value and the
                            // commands untouched.
                            string newValue = await CoreMessageDialog.PromptStringAsync(null, Label,
                                Translator.Translate("Accept"), Translator.Translate("Cancel"), Text, InputType);
                            if (newValue != null)
                            {
                                Text = newValue;
                                // For text prompts Value mirrors Text, so both bound properties
                                // agree.
                                this.Value = Text;
                                if (CommandValueChanged != null)
                                    if (CommandValueChanged.CanExecute(newValue))
                                        CommandValueChanged.Execute(newValue);
                            }

                            break;
                        case CustomViewCellPromptType.Date:
                            DateTime? oldValueAux = null;
                            // A Value that is not a DateTime, including null, opens the date
                            // prompt with no starting date.
                            if (Value is DateTime oldValue)
                                oldValueAux = oldValue;
                            DateTime? newValueDateAux = await CoreMessageDialog.PromptDateAsync(Label, oldValueAux);
                            if (newValueDateAux.HasValue)
                            {
                                Value = newValueDateAux;
                                // Text gets a display form made of the abbreviated day name, the
                                // two-digit day, the abbreviated month and the four-digit year,
                                // formatted with the current culture.
                                Text = newValueDateAux.Value.ToString("ddd dd MMM yyyy");
                                if (CommandValueChanged != null)
                                    if (CommandValueChanged.CanExecute(Text))
                                        CommandValueChanged.Execute(Text);
                            }

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
            finally
            {
                // Runs even when a prompt or command throws, so the view model's IsBusy flag is
                // reset and later taps are not blocked.
                if (VM != null)
                    if (IsPromptEnabled)
                        VM.IsBusy = false;
            }
        }
    }
}
