/*
 * Builds the sign-up page's visual tree in code: a root grid with a back button in an auto-height
 * row above a content grid that holds three step panels in the same cell. Each panel starts hidden
 * and is shown by a data trigger when the bound CurrentSignUpStep equals "0", "1" or "2". The
 * static helpers below build the triggers, labels, behaviors and agreement rows, with text from
 * translation keys and styles from application-wide resources.
 */
using System;
using Gartevik.Controls;
using Gartevik.Controls.Converters;
using Gartevik.Core.Base;
using Gartevik.Core.Behaviors;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class SignUpView : ContentPageBase
    {
        /// <summary>
        /// The Next controls pass 1 from the code step and 2 from the PIN step as their command
        /// parameter, which matches the step value each following panel's trigger waits for; any
        /// other CurrentSignUpStep value leaves all three panels hidden.
        /// </summary>
        private void InitializeComponent()
        {
            var firstValidationErrorConverter = new FirstValidationErrorConverter();
            Resources = new ResourceDictionary
            {
                { "FirstValidationErrorConverter", firstValidationErrorConverter }
            };
            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var backButton = new Button
            {
                Style = GetResource<Style>("PageBackButtonStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            rootGrid.Children.Add(backButton);

            var contentGrid = new Grid { Padding = GetResource<Thickness>("PaddingAllMargins") };
            Grid.SetRow(contentGrid, 1);

            // Step 0: e-mail and one-time code
            var emailStep = new StackLayout { Spacing = 20, IsVisible = false };
            emailStep.Triggers.Add(CreateVisibilityTrigger(typeof(StackLayout), "CurrentSignUpStep", "0"));

            emailStep.Children.Add(new Label
            {
                Style = GetResource<Style>("PageTitleLabelStyle"),
                Text = Translate("PAGE_OTPVerification")
            });
            emailStep.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("LBL_SignUp_EnterEmail")
            });

            var emailLayout = new StackLayout { Spacing = 0 };
            emailLayout.Children.Add(CreateHeaderLabel("LBL_SignUp_Email"));
            var emailEntry = new CustomEntry { Keyboard = Keyboard.Email };
            emailEntry.SetBinding(Entry.TextProperty, new Binding("Email.Value", BindingMode.TwoWay));
            emailEntry.Behaviors.Add(CreateTextChangedBehavior("EmailTextChangedCommand"));
            emailLayout.Children.Add(emailEntry);
            emailLayout.Children.Add(CreateErrorLabel("Email.Errors", firstValidationErrorConverter));
            emailStep.Children.Add(emailLayout);

            var generateOtpButton = new Button { Text = Translate("BTN_GenerateOTP") };
            generateOtpButton.SetBinding(Button.CommandProperty, new Binding("CommandGenerateOTP"));
            generateOtpButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("Email.IsValid"));
            emailStep.Children.Add(generateOtpButton);

            var otpLayout = new StackLayout { IsVisible = false };
            otpLayout.Triggers.Add(CreateVisibilityTrigger(typeof(StackLayout), "IsOtpGenerated", "True"));

            var otpInputLayout = new StackLayout { Spacing = 0 };
            otpInputLayout.Children.Add(CreateHeaderLabel("LBL_SignUp_EnterOTP"));
            var otpEntry = new CustomPinEntry();
            otpEntry.SetBinding(Entry.TextProperty, new Binding("OTPInput", BindingMode.TwoWay));
            otpEntry.SetBinding(CustomPinEntry.CommandPinCompletedProperty, new Binding("CommandOtpTextChanged"));
            otpInputLayout.Children.Add(otpEntry);
            otpLayout.Children.Add(otpInputLayout);

            var otpNextButton = new Button { Text = Translate("BTN_Next"), CommandParameter = 1 };
            otpNextButton.SetBinding(Button.CommandProperty, new Binding("CommandNext"));
            otpLayout.Children.Add(otpNextButton);
            emailStep.Children.Add(otpLayout);

            contentGrid.Children.Add(emailStep);

            // Step 1: PIN
            var pinStep = new StackLayout
            {
                Spacing = 20,
                IsVisible = false,
                Margin = new Thickness(0, 20, 0, 0)
            };
            pinStep.Triggers.Add(CreateVisibilityTrigger(typeof(StackLayout), "CurrentSignUpStep", "1"));

            var pinLayout = new StackLayout { Spacing = 0 };
            pinLayout.Children.Add(CreateHeaderLabel("LBL_SignUp_PIN"));
            var pinEntry = new CustomPinEntry { ReturnCommandParameter = 2 };
            pinEntry.SetBinding(Entry.TextProperty, new Binding("PIN.Value", BindingMode.TwoWay));
            pinEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("CommandNext"));
            pinEntry.Behaviors.Add(CreateTextChangedBehavior("ValidatePINCommand"));
            pinLayout.Children.Add(pinEntry);
            pinLayout.Children.Add(CreateErrorLabel("PIN.Errors", firstValidationErrorConverter));
            pinStep.Children.Add(pinLayout);

            var pinNextButton = new Button { Text = Translate("BTN_Next"), CommandParameter = 2 };
            pinNextButton.SetBinding(Button.CommandProperty, new Binding("CommandNext"));
            pinStep.Children.Add(pinNextButton);

            contentGrid.Children.Add(pinStep);

            // Step 2: personal details and agreements
            var detailsStep = new Grid
            {
                IsVisible = false,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            detailsStep.Triggers.Add(CreateVisibilityTrigger(typeof(Grid), "CurrentSignUpStep", "2"));

            var detailsLayout = new StackLayout { Spacing = 20 };

            var nameLayout = new StackLayout { Spacing = 0 };
            nameLayout.Children.Add(CreateHeaderLabel("LBL_SignUp_Name"));
            var nameEntry = new CustomEntry();
            nameEntry.SetBinding(Entry.TextProperty, new Binding("Name.Value", BindingMode.TwoWay));
            nameEntry.Behaviors.Add(CreateTextChangedBehavior("ValidateNameCommand"));
            nameLayout.Children.Add(nameEntry);
            nameLayout.Children.Add(CreateErrorLabel("Name.Errors", firstValidationErrorConverter));
            detailsLayout.Children.Add(nameLayout);

            var mobileLayout = new StackLayout { Spacing = 0 };
            mobileLayout.Children.Add(CreateHeaderLabel("LBL_SignUp_Mobile"));
            var mobileEntry = new CustomEntry { Keyboard = Keyboard.Telephone };
            mobileEntry.SetBinding(Entry.TextProperty, new Binding("Mobile", BindingMode.TwoWay));
            mobileLayout.Children.Add(mobileEntry);
            detailsLayout.Children.Add(mobileLayout);

            detailsLayout.Children.Add(new BoxView
            {
                HeightRequest = 1,
                Color = GetResource<Color>("LabelColor")
            });

            var agreementsLayout = new StackLayout { Spacing = 20 };
            agreementsLayout.Children.Add(CreateAgreementGrid(
                "HasTermsAndConditions",
                "MSG_SignUp_IAgreeTermsAndConditions",
                "IsAgreeTermsAndConditions",
                "LBL_TermsAndConditions",
                "CommandTermsAndConditions"));
            agreementsLayout.Children.Add(CreateAgreementGrid(
                "HasPrivacyPolicy",
                "MSG_SignUp_IAgreePrivacyPolicy",
                "IsAgreePrivacyPolicy",
                "LBL_PrivacyPolicy",
                "CommandPrivacyPolicy"));
            detailsLayout.Children.Add(agreementsLayout);

            detailsStep.Children.Add(new ScrollView { Content = detailsLayout });

            var createAccountButton = new Button { Text = Translate("BTN_CreateAccount") };
            Grid.SetRow(createAccountButton, 1);
            createAccountButton.SetBinding(Button.CommandProperty, new Binding("CommandCreateAccount"));
            createAccountButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanCreateAccount"));
            detailsStep.Children.Add(createAccountButton);

            contentGrid.Children.Add(detailsStep);

            rootGrid.Children.Add(contentGrid);
            Content = rootGrid;
        }

        private static Grid CreateAgreementGrid(string visibilityPath, string agreeTextKey, string isAgreedPath, string linkTextKey, string linkCommandPath)
        {
            // Column 0 stretches for the agreement text while the checkbox takes only its own
            // width; row 1 holds the link under the text.
            var grid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            // The row stays hidden unless the bound availability flag matches "True".
            grid.Triggers.Add(CreateVisibilityTrigger(typeof(Grid), visibilityPath, "True"));

            grid.Children.Add(new Label
            {
                Text = Translate(agreeTextKey),
                VerticalOptions = LayoutOptions.Center
            });

            var checkBox = new CheckBox { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(checkBox, 1);
            // Two-way binding writes each tick or untick back to the bound agreement flag.
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(isAgreedPath, BindingMode.TwoWay));
            grid.Children.Add(checkBox);

            var linkLabel = new Label
            {
                Style = GetResource<Style>("LinkLabelStyle"),
                Text = Translate(linkTextKey)
            };
            Grid.SetRow(linkLabel, 1);
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The command comes from a binding path, so tapping the link runs whichever command
            // the binding context exposes at that path.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(linkCommandPath));
            linkLabel.GestureRecognizers.Add(tapGestureRecognizer);
            grid.Children.Add(linkLabel);

            return grid;
        }

        private static DataTrigger CreateVisibilityTrigger(Type targetType, string path, string value)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding(path),
                Value = value
            };
            // The single setter applies only while the binding matches; otherwise the element
            // keeps the IsVisible false it was created with.
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            return trigger;
        }

        private static EventToCommandBehavior CreateTextChangedBehavior(string commandPath)
        {
            var behavior = new EventToCommandBehavior();
            // The event name is fixed to TextChanged, so this behavior is meant for text-entry
            // controls.
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, "TextChanged");
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
            return behavior;
        }

        private static Label CreateHeaderLabel(string textKey)
        {
            return new Label
            {
                Style = GetResource<Style>("HeaderLabelStyle"),
                Text = Translate(textKey)
            };
        }

        private static Label CreateErrorLabel(string errorsPath, IValueConverter converter)
        {
            var label = new Label { Style = GetResource<Style>("ValidationErrorLabelStyle") };
            // The converter turns the bound error collection into the single text line this label
            // shows.
            label.SetBinding(Label.TextProperty, new Binding(errorsPath, converter: converter));
            return label;
        }

        private static string Translate(string key)
        {
            // Runs the translation markup extension directly with no service provider and casts
            // its result to string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static T GetResource<T>(string key)
        {
            // Reads application-level resources only, not the page's own Resources, and the cast
            // fails if the stored value is of another type.
            return (T)Application.Current.Resources[key];
        }
    }
}
