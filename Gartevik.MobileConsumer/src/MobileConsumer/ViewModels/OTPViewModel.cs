/*
 * Drives an email one-time-code screen. The email must pass an email-format rule before
 * IOTPService generates a code, and the result it returns holds the GUID that is later sent back
 * with a four-character entry for validation. A code is generated on command, or at once when
 * navigation passes a string email. OtpResult is the shared state: it is cleared before each send
 * and on every email edit, and while it has no OTPObject no validation is attempted. A successful
 * validation navigates back carrying the validation result, and the typed code is cleared when the
 * view disappears.
 */
using System;
using System.Threading.Tasks;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// Represents OTPViewModel
    /// </summary>
    public class OTPViewModel : ViewModelBase
    {
        private string _email;
        /// <summary>
        /// Last generation result; null means no code is pending, which also makes IsOtpGenerated
        /// false.
        /// </summary>
        private OTPResult _otpResult;

        #region Private Variables
        /// <summary>
        /// The same service both generates a code and validates the entered one.
        /// </summary>
        readonly IOTPService OTPService;
        #endregion

        /// <summary>
        /// Gets or sets the email
        /// </summary>
        /// <value>The email </value>
        private Core.Validations.ValidatableObject<string> _inputEmail;

        /// <summary>
        /// Gets or sets the email
        /// </summary>
        /// <value>The email </value>
        public Core.Validations.ValidatableObject<string> Email
        {
            get { return _inputEmail; }
            set
            {
                _inputEmail = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// Gets or sets the OTPInput.
        /// </summary>
        /// <value>The OTP InputValue.</value>
        private string _otpInput;
        public string OTPInput
        {
            get { return _otpInput; }
            set
            {
                _otpInput = value;
                OnPropertyChanged(nameof(OTPInput));
            }
        }

        /// <summary>
        /// Gets or sets the otp.
        /// </summary>
        /// <value>The otp.</value>
        public OTPResult OtpResult
        {
            get { return _otpResult; }
            set
            {
                _otpResult = value;
                OnPropertyChanged(nameof(OtpResult));
                // IsOtpGenerated is computed from OtpResult, so bindings to it are told to re-read
                // it whenever this value changes.
                OnPropertyChanged(nameof(IsOtpGenerated));
            }
        }

        /// <summary>
        /// Gets the is otp generated.
        /// </summary>
        /// <value>The is otp generated.</value>
        public bool IsOtpGenerated
        {
            get
            {
                return (OtpResult != null && OtpResult.OTPObject != null);
            }
        }

        /// <summary>
        /// Gets the command generate OTP.
        /// </summary>
        /// <value>The command generate OTP.</value>
        public System.Windows.Input.ICommand CommandGenerateOTP
        {
            get
            {
                // A new Command is built on every read of this property. The lambda awaits
                // generation, and errors are handled inside GenerateOTP.
                return new Xamarin.Forms.Command(async () =>
                {
                    await GenerateOTP();
                });
            }
        }


        /// <summary>
        /// Gets the email text changed command.
        /// </summary>
        /// <value>The email text changed command.</value>
        public System.Windows.Input.ICommand EmailTextChangedCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    EmailTextChanged();
                });
            }
        }

        /// <summary>
        /// Gets the command otpchange.
        /// </summary>
        /// <value>The command otpchange.</value>
        public System.Windows.Input.ICommand CommandOtpTextChanged
        {
            get
            {
                // Each change to the code entry attempts a validation, and OtpValidate decides
                // whether anything is sent.
                return new Xamarin.Forms.Command(() =>
                {
                    OtpValidate();
                });
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Gartevik.MobileConsumer.ViewModels.OTPViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        public OTPViewModel(INavigationService navigationService, IOTPService otpService) : base(navigationService)
        {
            try
            {
                this.OTPService = otpService;
                // The validatable object must exist before AddValidations attaches its rule to
                // _inputEmail.
                Email = new Core.Validations.ValidatableObject<string>();
                AddValidations();
                // The code entry starts as an empty string rather than null.
                ClearOTP();
            }
            catch (Exception er)
            {
                ExceptionHandler.LogException(er);
                throw er;
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                // Only a string payload is treated as the email; any other payload skips straight
                // to base initialization.
                if (navigationData is string email)
                {
                    Email.Value = email;
                    // Send otp directly from initialize
                    await GenerateOTP();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            // Reached whether or not generation failed, because errors above are handled rather
            // than rethrown.
            await base.InitializeAsync(navigationData);
        }

        public override void OnViewDisappearing()
        {
            try
            {
                base.OnViewDisappearing();
                // Clears the typed code so it is not shown when the view comes back; the generated
                // result is kept.
                ClearOTP();
            }
            catch (Exception er)
            {
                ExceptionHandler.LogException(er);
                throw er;
            }
        }

        /// <summary>
        /// Clears the OTP.
        /// </summary>
        private void ClearOTP()
        {
            try
            {
                OTPInput = string.Empty;
            }
            catch (System.Exception er)
            {
                ExceptionHandler.HandleException(er);
            }
        }

        /// <summary>
        /// Generates the OTP.
        /// </summary>
        private async Task GenerateOTP()
        {
            try
            {
                // An invalid email ends the call here, before any request is made.
                if (!ValidateEmail())
                {
                    return;
                }
                IsLoading = true;
                // Reset otp result with every send
                OtpResult = null;
                // The email is trimmed before sending, so spaces typed around it do not reach the
                // service. ValidateConsumerEmail is always true here.
                OTPResult otpResult = await OTPService.Generate_OTP(new OTPModel() { Email = Email.Value.Trim(), ValidateConsumerEmail = true });
                OtpResult = otpResult;
            }
            catch (System.Exception er)
            {
                ExceptionHandler.HandleException(er);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Validates the email.
        /// </summary>
        /// <returns><c>true</c>, if email was validated, <c>false</c> otherwise.</returns>
        private bool ValidateEmail()
        {
            try
            {
                // Runs every rule on the object and returns whether all of them passed. The
                // email-format rule added in AddValidations carries the translated
                // MSG_InvalidEmail message.
                return _inputEmail.Validate();
            }
            catch (Exception er)
            {
                ExceptionHandler.LogException(er);
                throw er;
            }
        }

        /// <summary>
        /// Adds the validations.
        /// </summary>
        private void AddValidations()
        {
            try
            {
                _inputEmail.Validations.Add(new Core.Validations.IsEmailRule<string>() { ValidationMessage = Core.Helpers.Translator.Translate("MSG_InvalidEmail") });
            }
            catch (Exception er)
            {
                ExceptionHandler.HandleException(er);
            }
        }

        private void EmailTextChanged()
        {
            try
            {
                // Dropping the result means a code generated for the previous address can no
                // longer be validated, and a new one must be generated.
                OtpResult = null;
                // Reset entered otp when email is changed
                OTPInput = string.Empty;
                ValidateEmail();
            }
            catch (System.Exception er)
            {
                ExceptionHandler.HandleException(er);
            }
        }

        /// <summary>
        /// Validates the otp.
        /// </summary>
        private async void OtpValidate()
        {
            try
            {
                // A validation already in progress, no generated code or an invalid email each end
                // the call without a request.
                if (IsBusy || !IsOtpGenerated || !ValidateEmail())
                {
                    return;
                }
                IsBusy = true;
                // Only an entry of exactly four characters is sent, paired with the GUID of the
                // last generated code.
                if (!string.IsNullOrEmpty(OTPInput) && OTPInput.Length == 4)
                {
                    try
                    {
                        IsLoading = true;
                        OTPResult otpResult = await this.OTPService.Validate_OTP(OtpResult.OTPObject.GUID, OTPInput);
                        if (otpResult?.IsSuccessful == true)
                        {
                            IsLoading = false;
                            // Goes back carrying the validation result; a failed or null result
                            // leaves the user on this screen.
                            await GoBackAsync(otpResult, true);
                        }
                    }
                    catch (Exception er)
                    {
                        ExceptionHandler.HandleException(er);
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
                // Reached after every call that passed the guard, so the entry is emptied after a
                // failed check and also when it did not hold four characters.
                OTPInput = string.Empty;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
