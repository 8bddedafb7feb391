/*
 * Drives a multi-step sign-up flow: the user requests a one-time code for an email, confirms it,
 * sets a PIN, then gives a name and agrees to the licence's terms before an account is created and
 * logged in. CurrentSignUpStep tracks the step; Next moves forward only when the field of the step
 * being left validates, and GoBackAsync steps back before leaving the page. GenerateOTP stores the
 * issued OTP result and fetches the licence, whose URLs decide which consents CanCreateAccount and
 * CreateAccount require. Editing the email discards any issued code, and IsBusy and IsLoading are
 * shared by the async commands.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Core.Validations;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Views;
using Gartevik.Shared.Enumerations;
using Gartevik.Shared.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class SignUpViewModel : ViewModelBase
    {
        /// <summary>
        /// Index of the visible sign-up step, starting at 0; Next sets it and GoBackAsync lowers it
        /// by one.
        /// </summary>
        int _currentSignUpStep;
        public int CurrentSignUpStep
        {
            get => _currentSignUpStep;
            set
            {
                _currentSignUpStep = value;
                OnPropertyChanged(nameof(CurrentSignUpStep));
            }
        }

        ValidatableObject<string> _name;
        public ValidatableObject<string> Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        ValidatableObject<string> _email;
        ValidatableObject<string> _pin;
        bool _isAgreeTermsAndConditions;
        bool _isAgreePrivacyPolicy;
        readonly IOTPService OTPService;
        public string OTPInput
        {
            get => _otpInput;
            set
            {
                _otpInput = value;
                OnPropertyChanged(nameof(OTPInput));
            }
        }
        string _otpInput;
        public ValidatableObject<string> PIN
        {
            get => _pin;
            set
            {
                _pin = value;
                OnPropertyChanged(nameof(PIN));
            }
        }
        public ValidatableObject<string> Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        string _mobile;
        public string Mobile
        {
            get => _mobile;
            set
            {
                _mobile = value;
                OnPropertyChanged(nameof(Mobile));
            }
        }
        public bool IsAgreeTermsAndConditions
        {
            get => _isAgreeTermsAndConditions;
            set
            {
                _isAgreeTermsAndConditions = value;
                OnPropertyChanged(nameof(IsAgreeTermsAndConditions));
                OnPropertyChanged(nameof(CanCreateAccount));
            }
        }
        public bool IsAgreePrivacyPolicy
        {
            get => _isAgreePrivacyPolicy;
            set
            {
                _isAgreePrivacyPolicy = value;
                OnPropertyChanged(nameof(IsAgreePrivacyPolicy));
                OnPropertyChanged(nameof(CanCreateAccount));
            }
        }
        public bool CanCreateAccount
        {
            get
            {
                // Each consent is required only when the licence has that URL. E.g. a licence with
                // only a privacy URL and IsAgreePrivacyPolicy false gives false; once agreed, the
                // missing terms URL skips the second check and the result is _name.IsValid.
                if (IsAgreePrivacyPolicy || HasPrivacyPolicy == false)
                {
                    if (IsAgreeTermsAndConditions || HasTermsAndConditions == false)
                    {
                        // Reads the current IsValid without running validation; ValidateName
                        // re-raises this property after it validates.
                        return _name.IsValid;
                    }
                    return false;
                }
                return false;
            }
        }

        OTPResult _otpResult;

        public OTPResult OtpResult
        {
            get => _otpResult;
            set
            {
                _otpResult = value;
                OnPropertyChanged(nameof(OtpResult));
                OnPropertyChanged(nameof(IsOtpGenerated));
            }
        }

        public bool IsOtpGenerated
        {
            // True only after a generate call returned a result carrying an OTPObject, whose GUID
            // OtpValidate sends back to the service.
            get => OtpResult != null && OtpResult.OTPObject != null;
        }

        Licence _licence;
        public Licence Licence
        {
            get => _licence;
            set
            {
                _licence = value;
                OnPropertyChanged(nameof(Licence));
                OnPropertyChanged(nameof(HasPrivacyPolicy));
                OnPropertyChanged(nameof(HasTermsAndConditions));
                // CanCreateAccount depends on both Has flags, so it is re-raised together with
                // them.
                OnPropertyChanged(nameof(CanCreateAccount));
            }
        }
        /// <summary>
        /// A null Licence makes the lifted comparison null &gt; 0 false, so with no licence neither
        /// consent is required.
        /// </summary>
        public bool HasPrivacyPolicy => Licence?.UrlPrivacyPolicy.EmptyIfNull().Length > 0;
        public bool HasTermsAndConditions => Licence?.UrlTermsAndConditions.EmptyIfNull().Length > 0;

        /// <summary>
        /// Occurs when user hits generate button
        /// </summary>
        public ICommand CommandGenerateOTP => new Command(() => GenerateOTP());
        /// <summary>
        /// Occurs when moving to next step
        /// </summary>
        public ICommand CommandNext => new Command<int>((param) => Next(param));
        /// <summary>
        /// Occurs when [CreateAccount]
        /// </summary>
        public ICommand CommandCreateAccount => new Command(() => CreateAccount());
        /// <summary>
        /// Occurs when opening the terms and conditions url
        /// </summary>
        public ICommand CommandTermsAndConditions => new Command(() => TermsAndConditions());
        /// <summary>
        /// Occurs when opening the privacy policy url
        /// </summary>
        public ICommand CommandPrivacyPolicy => new Command(() => PrivacyPolicy());
        /// <summary>
        /// Occurs when [email text changed]
        /// </summary>
        public ICommand EmailTextChangedCommand => new Command(() => EmailTextChanged());
        /// <summary>
        /// Occurs when otp text changes
        /// </summary>
        public ICommand CommandOtpTextChanged => new Command(() => OtpValidate());
        /// <summary>
        /// Occurs when validating PIN in step 2
        /// </summary>
        public ICommand ValidatePINCommand => new Command(() => ValidatePIN());
        /// <summary>
        /// Occurs when validating name
        /// </summary>
        public ICommand ValidateNameCommand => new Command(() => ValidateName());

        public SignUpViewModel(INavigationService navigationService, IOTPService otpService) : base(navigationService)
        {
            try
            {
                // The ValidatableObject instances are created before AddValidations, which adds
                // rules through the backing fields and would otherwise hit null references.
                OTPService = otpService;
                Email = new ValidatableObject<string>();
                PIN = new ValidatableObject<string>();
                Name = new ValidatableObject<string>();
                AddValidations();
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public async override Task GoBackAsync(object parameter = null, bool isAnimated = true)
        {
            try
            {
                // On the first step the page itself is left through the base navigation; on later
                // steps back only moves to the previous step, e.g. 2 becomes 1, and the page
                // stays.
                if (CurrentSignUpStep == 0)
                {
                    await base.GoBackAsync(parameter, isAnimated);
                    return;
                }

                //go to previous step of registration
                CurrentSignUpStep -= 1;
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Moves to newIndex, checking only the step being completed: entering step 1 needs a valid
        /// email and step 2 a valid PIN, while other indexes pass unchecked. It reads IsBusy but
        /// never sets it.
        /// </summary>
        void Next(int newIndex)
        {
            if (IsBusy) { return; }

            try
            {
                if (newIndex == 1 && !ValidateEmail()) { return; }
                if (newIndex == 2 && !ValidatePIN()) { return; }

                CurrentSignUpStep = newIndex;
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        async void GenerateOTP()
        {
            try
            {
                if (!ValidateEmail()) { return; }

                IsLoading = true;

                // Cleared before the request so IsOtpGenerated is false while a new code is
                // pending; if Generate_OTP throws, it stays null and the licence is not fetched.
                OtpResult = null;

                var otpResult = await OTPService.Generate_OTP(new OTPModel()
                {
                    Email = Email.Value.Trim()
                });
                OtpResult = otpResult;

                // The licence is fetched after a code is issued, so the Has flags and
                // CanCreateAccount are set before the final step shows the consents.
                Licence = await ViewModelLocator.Resolve<ILicenceService>().GetRecord();
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        async void TermsAndConditions()
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                // Licence is non-null whenever HasTermsAndConditions is true; IsBusy stays set
                // across the await, so repeated taps return early.
                if (HasTermsAndConditions) { await Browser.OpenAsync(Licence.UrlTermsAndConditions); }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
        async void PrivacyPolicy()
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                if (HasPrivacyPolicy) { await Browser.OpenAsync(Licence.UrlPrivacyPolicy); }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
        async void CreateAccount()
        {
            if (IsBusy) { return; }

            try
            {
                // IsBusy is set before the checks below; their early returns still pass through
                // finally, which clears it.
                IsBusy = true;

                if (!ValidateName()) { return; }

                //must confirm terms and condition if url has value
                if ((IsAgreePrivacyPolicy == false && HasPrivacyPolicy) ||
                    (IsAgreeTermsAndConditions == false && HasTermsAndConditions))
                {
                    return;
                }

                var obj = new ConsumerSignup();
                obj.Email = Email.Value.Trim();
                obj.Mobile = Mobile.EmptyIfNull().Trim();
                obj.Name = Name.Value.Trim();
                // Only the encrypted PIN leaves this method: it goes into the signup request and,
                // on success, becomes SettingsService.Password before LoginAsync runs.
                obj.PasswordEnc = Encryption.Encrypt(PIN.Value, "YOUR-ENCRYPTION-KEY");

                IsLoading = true;

                ConsumerSignupResult result = await ViewModelLocator.Resolve<IConsumerSessionService>().SignUpAsync(obj);
                // A null result ends the method with no message, leaving the user on this page.
                if (result != null)
                {
                    if (result.IsValid)
                    {
                        App.SettingsService.Identifier = obj.Email;
                        App.SettingsService.Password = obj.PasswordEnc;
                        await ViewModelLocator.Resolve<IConsumerSessionService>().LoginAsync(SystemLoginType.UserLogin);
                        // The login outcome is read from IsLoggedIn: success calls
                        // ViewModelLocator.CleanupAll and makes AppShellView the root, failure
                        // falls back to the welcome screen.
                        if (App.SettingsService.IsLoggedIn)
                        {
                            ViewModelLocator.CleanupAll();
                            var view = new AppShellView();
                            Application.Current.MainPage = view;
                        }
                        else
                        {
                            GoToWelcomeView();
                        }
                    }
                    else
                    {
                        var isDuplicateEmail = result.IsEmailDuplicate;
                        var isDuplicateMobile = result.IsMobileDuplicate;
                        // A duplicate email takes priority over a duplicate mobile; declining the
                        // dialog keeps the user here, and an invalid result with neither flag
                        // shows nothing.
                        if (isDuplicateEmail)
                        {
                            bool isConfirm = await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_EmailDuplicate"));
                            if (isConfirm)
                            {
                                GoToWelcomeView();
                            }
                        }
                        else if (isDuplicateMobile)
                        {
                            bool isConfirm = await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_MobileDuplicate"));
                            if (isConfirm)
                            {
                                GoToWelcomeView();
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsLoading = false;
                IsBusy = false;
            }
        }

        //Occurs when navigating to welcome view
        void GoToWelcomeView()
        {
            try
            {
                // The locator is cleared before MainPage is replaced with a new NavigationPage, so
                // the sign-up pages are discarded rather than popped.
                ViewModelLocator.CleanupAll();
                Application.Current.MainPage = new NavigationPage(new WelcomeView());
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        void EmailTextChanged()
        {
            try
            {
                // Any email edit discards the issued code and the typed OTP, making IsOtpGenerated
                // false, so a code issued for one address cannot be checked after the address
                // changes.
                OtpResult = null;
                OTPInput = string.Empty;
                ValidateEmail();
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        async void OtpValidate()
        {
            try
            {
                // Nothing is checked unless a code was issued and the email still validates.
                if (IsBusy || IsOtpGenerated == false || !ValidateEmail()) { return; }

                IsBusy = true;

                // Only an input of exactly four characters is sent to the service.
                if (!string.IsNullOrEmpty(OTPInput) && OTPInput.Length == 4)
                {
                    try
                    {
                        IsLoading = true;

                        // The input is checked against the GUID from the stored OtpResult; a null
                        // response or an IsSuccessful that is not true counts as failure.
                        var otpValidation = await OTPService.Validate_OTP(OtpResult.OTPObject.GUID, OTPInput);
                        if (otpValidation?.IsSuccessful == true)
                        {
                            IsLoading = false;

                            Next(1);
                        }
                    }
                    catch (System.Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }

                OTPInput = string.Empty;
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Validates the email.
        /// </summary>
        bool ValidateEmail()
        {
            try
            {
                // An exception during validation is reported and treated as invalid, so callers
                // such as Next never advance on an error.
                return _email.Validate();
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
                return false;
            }
        }

        bool ValidatePIN()
        {
            try
            {
                return _pin.Validate();
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
                return false;
            }
        }
        bool ValidateName()
        {
            try
            {
                var isValid = _name.Validate();
                // CanCreateAccount reads _name.IsValid, so bindings are told to re-read it after
                // each validation.
                OnPropertyChanged(nameof(CanCreateAccount));
                return isValid;
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
                return false;
            }
        }

        /// <summary>
        /// Adds the validations.
        /// </summary>
        void AddValidations()
        {
            // Each field gets one rule with a translated message: rules named for email format on
            // Email, PIN minimum length on PIN and non-empty on Name.
            try
            {
                _email.Validations.Add(new IsEmailRule<string>
                {
                    ValidationMessage = Translator.Translate("MSG_InvalidEmail")
                });

                _pin.Validations.Add(new IsPinMinimumLengthRule<string>
                {
                    ValidationMessage = Translator.Translate("MSG_InvalidPIN")
                });

                _name.Validations.Add(new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = Translator.Translate("MSG_InvalidName")
                });
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
