/*
 * Runs the PIN change screen. InitializeAsync takes the consumer, the recovery flag and the OTP
 * from a ChangePinViewModelParameter and clears the three PIN fields. CommandSave runs SaveAsync,
 * which checks input with ValidationRules, encrypts the PINs into a
 * ConsumerChangePasswordParameter, sends it through IConsumerService and then handles the answer.
 * IsRecoveryMode controls three things: whether the current PIN is required, whether it is sent,
 * and whether the stored sign-in value is replaced.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Core.Validations;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// Changes the consumer's PIN. In recovery mode the current PIN is not asked for: the OTP
    /// that verified the email stands in for it, and the request goes without a token.
    /// </summary>
    public class ChangePinViewModel : ViewModelBase
    {
        #region Private Variables
        private readonly IConsumerService _consumerService;
        private Consumer _consumer;
        private bool _isRecoveryMode;
        private string _currentPIN;
        private string _newPIN;
        private string _confirmPIN;
        #endregion

        #region Properties

        public Consumer Consumer
        {
            get => _consumer;
            set
            {
                _consumer = value;
                OnPropertyChanged(nameof(Consumer));
            }
        }

        public bool IsRecoveryMode
        {
            get => _isRecoveryMode;
            set
            {
                _isRecoveryMode = value;
                OnPropertyChanged(nameof(IsRecoveryMode));
            }
        }

        /// <summary>
        /// The verified OTP of recovery mode; null otherwise.
        /// </summary>
        public Guid? OTP_GUID { get; set; }

        public string CurrentPIN
        {
            get => _currentPIN;
            set
            {
                _currentPIN = value;
                OnPropertyChanged(nameof(CurrentPIN));
            }
        }

        public string NewPIN
        {
            get => _newPIN;
            set
            {
                _newPIN = value;
                OnPropertyChanged(nameof(NewPIN));
            }
        }

        public string ConfirmPIN
        {
            get => _confirmPIN;
            set
            {
                _confirmPIN = value;
                OnPropertyChanged(nameof(ConfirmPIN));
            }
        }

        /// <summary>
        /// Each read builds a new Command around SaveAsync. SaveAsync catches its own exceptions,
        /// so none escape into the command.
        /// </summary>
        public ICommand CommandSave => new Command(async () => await SaveAsync());

        #endregion

        #region Constructor

        public ChangePinViewModel(INavigationService navigationService, IConsumerService consumerService) : base(navigationService)
        {
            try
            {
                _consumerService = consumerService;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Overidden Methods

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Navigation data of any other type leaves the mode, consumer and OTP as they
                // were. If Consumer stays null, reading Consumer.GUID in SaveAsync throws, and its
                // catch handles that.
                if (navigationData is ChangePinViewModelParameter param)
                {
                    IsRecoveryMode = param.IsRecoveryMode;
                    Consumer = param.Consumer;
                    OTP_GUID = param.OTP_GUID;
                }
                // The fields are cleared on every initialization, so entries typed on an earlier
                // visit do not remain if this instance is reused.
                CurrentPIN = string.Empty;
                NewPIN = string.Empty;
                ConfirmPIN = string.Empty;

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks the PINs, sends the change and, when the server accepts it, keeps the new PIN
        /// for the next sign-in (outside recovery mode) and goes back.
        /// </summary>
        private async Task SaveAsync()
        {
            if (IsBusy)
                return;

            try
            {
                // ValidationRules has already shown its messages when it returns false, so nothing
                // is sent.
                if (!ValidationRules())
                    return;

                IsLoading = true;

                // Encrypted as the login encrypts the PIN, so the stored value signs in again.
                var newPasswordEnc = Encryption.Encrypt(NewPIN.Trim(), "ENCRYPTION_KEY_PLACEHOLDER");
                // In recovery mode CurrentPasswordEnc is null and OTP_GUID stands in for it. Both
                // PINs are trimmed before encryption, matching the trimmed length check.
                var param = new ConsumerChangePasswordParameter
                {
                    ConsumerGUID = Consumer.GUID,
                    CurrentPasswordEnc = IsRecoveryMode ? null : Encryption.Encrypt(CurrentPIN.Trim(), "ENCRYPTION_KEY_PLACEHOLDER"),
                    NewPasswordEnc = newPasswordEnc,
                    IsRecoveryMode = IsRecoveryMode,
                    OTP_GUID = OTP_GUID
                };

                var result = await _consumerService.ChangePasswordAsync(param);

                // Cleared before any dialog so the loading indicator does not cover the message.
                // The finally block clears it again on every other exit.
                IsLoading = false;

                // A null result is a failed request; RequestProvider has already shown why.
                if (result == null)
                    return;

                if (!result.IsSuccessful)
                {
                    // IsCurrentPasswordInvalid selects the specific message, and any other failure
                    // gets the generic one.
                    if (result.IsCurrentPasswordInvalid)
                        await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_CurrentPinInvalid"), "", "OK");
                    else
                        await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_ErrorOccured"), "", "OK");
                    return;
                }

                if (!IsRecoveryMode)
                {
                    // Stores the same encrypted string that was sent as NewPasswordEnc rather than
                    // encrypting again.
                    App.SettingsService.Password = newPasswordEnc;
                }

                await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_PinChanged"), Translator.Translate("MSG_PinChanged_Title"), "OK");
                // ShowAsync is awaited, so navigation waits until the dialog is dismissed.
                await GoBackAsync();
            }
            catch (Exception ex)
            {
                // Also catches exceptions rethrown by ValidationRules, so a failed check does not
                // leave the command.
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // Runs on every exit, including the validation return and exceptions raised before
                // the result arrives.
                IsLoading = false;
            }
        }

        /// <summary>
        /// The current PIN is required outside recovery mode; the new PIN needs four characters or
        /// more and must match its confirmation. All messages show together.
        /// </summary>
        private bool ValidationRules()
        {
            try
            {
                var validationMessages = new List<string>();

                // Only the presence of the current PIN is checked here; whether it is correct
                // comes back from the server as IsCurrentPasswordInvalid.
                if (!IsRecoveryMode && string.IsNullOrEmpty(CurrentPIN))
                    validationMessages.Add(Translator.Translate("LBL_CurrentPin") + " " + Translator.Translate("IsRequired"));

                // The confirmation is compared only when the length rule passes, so at most one of
                // these two messages appears. For example, NewPIN "12" gives only MSG_InvalidPIN
                // even if ConfirmPIN differs.
                if (!new IsPinMinimumLengthRule<string>().Check(NewPIN?.Trim()))
                    validationMessages.Add(Translator.Translate("MSG_InvalidPIN"));
                else if (NewPIN != ConfirmPIN)
                    validationMessages.Add(Translator.Translate("MSG_ConfirmPINError"));

                if (validationMessages.Count > 0)
                {
                    // Every collected message goes into one dialog. Show is called without await.
                    CoreMessageDialog.Show(validationMessages);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        #endregion
    }
}
