/*
 * Backs the consumer's profile screen. It keeps an editable Consumer next to an OriginalConsumer
 * snapshot, and every load, save or failed save goes through SetConsumer. Save checks the name and
 * email. If the email differs from the snapshot and there is no successful OTPResult yet, Save
 * navigates to OTP verification and stops with the edits still in place. When InitializeAsync
 * later receives a successful OTPResult, it calls Save again, which then sends the update. Any
 * outcome other than a successful update restores the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Core.Helpers;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class MyProfileViewModel : ViewModelBase
    {
        #region Properties

        private Consumer _consumer;
        public Consumer Consumer
        {
            get { return _consumer; }
            set
            {
                _consumer = value;
                OnPropertyChanged("Consumer");
            }
        }

        /// <summary>
        /// Each read of these command properties builds a new Command with no CanExecute condition.
        /// </summary>
        public ICommand CommandProfileChanged { get => new Command(() => Save()); }

        public ICommand CommandChangePIN { get => new Command(() => OnChangePinTapped()); }

        public ICommand CommandDeleteMyAccountTapped { get => new Command(() => OnDeleteMyAccountTapped()); }
       
        private bool _hasProfileChanged;
      
        public bool HasProfileChanged
        {
            get { return _hasProfileChanged; }
            set
            {
                _hasProfileChanged = value;
                OnPropertyChanged("HasProfileChanged");
            }
        }

        /// <summary>
        /// Baseline for the email comparison in Save and for restoring after a failed save. Only
        /// SetConsumer assigns it, and only for a consumer with a positive ID.
        /// </summary>
        public Consumer OriginalConsumer { get; set; }

        /// <summary>
        /// Holds the verification outcome passed in by navigation. Save clears it in its finally
        /// block, so one successful verification permits only one save attempt.
        /// </summary>
        public OTPResult OTPResult { get; set; }
      
        private bool _isGuestUser;
       
        public bool IsGuestUser
        {
            get { return _isGuestUser; }
            set
            {
                _isGuestUser = value;
                OnPropertyChanged("IsGuestUser");
            }
        }
        #endregion

        #region Constructor

        public MyProfileViewModel(INavigationService navigationService) : base(navigationService)
        {
            try
            {
                HasProfileChanged = false;
                // GetProfile is async void, so the constructor does not wait for the load.
                // Failures after its first await are handled inside GetProfile, not by this catch.
                GetProfile();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Overidden Methods

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();
                // Read again each time the view appears, so a change to the guest setting shows
                // without rebuilding the view model.
                IsGuestUser = App.SettingsService.IsGuestUser;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Any navigation data that is not an OTPResult clears the stored result, so a
                // stale verification cannot authorise a later email change.
                if (navigationData is OTPResult _OTPResult)
                {
                    OTPResult = _OTPResult;
                    if (_OTPResult.IsSuccessful)
                        Save();
                }
                else
                    OTPResult = null;

                if (navigationData is Consumer _consumer)
                    SetConsumer(_consumer);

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

        private async void GetProfile()
        {
            // For guests nothing is loaded, so Consumer keeps its previous value, which is null
            // unless InitializeAsync supplied one.
            if(App.SettingsService.IsGuestUser)
                return;

            try
            {
                IsLoading = true;
                var _consumer = await ViewModelLocator.Resolve<IConsumerService>().GetProfileAsync();
                SetConsumer(_consumer);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void SetConsumer(Consumer consumer)
        {
            try
            {
                // A null consumer, or one with an ID of zero or less, gives an empty Consumer and
                // leaves OriginalConsumer unchanged.
                if (consumer != null && consumer.ID > 0)
                {
                    Consumer = consumer;
                    // The clone becomes the baseline that Save compares emails against and
                    // restores from.
                    OriginalConsumer = Consumer.Clone();
                }
                else
                    Consumer = new Consumer();

                HasProfileChanged = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

        }

        private async void Save()
        {
            bool isSaved = false;
            try
            {
                IsBusy = true;
                if (ValidationRules())
                {

                    bool isMobileVerified = true;

                    // Example: the snapshot email is a@x and the edited one is b@x. With OTPResult
                    // null, Save navigates to OTP with b@x and returns. Once a successful
                    // OTPResult arrives, this branch passes and the update proceeds.
                    if (OriginalConsumer.Email != Consumer.Email)
                    {
                        try
                        {
                            if (OTPResult == null || !OTPResult.IsSuccessful)
                            {
                                await NavigateToAsync<OTPViewModel>(Consumer.Email);
                                isMobileVerified = false;
                            }
                            else
                                isMobileVerified = true;
                        }
                        catch
                        {
                            // A navigation failure is treated like an unverified email, so no
                            // update is sent.
                            isMobileVerified = false;
                        }
                    }

                    if (!isMobileVerified)
                        return;

                    IsLoading = true;
                    var consumerUpdateProfileResult = await ViewModelLocator.Resolve<IConsumerService>().UpdateProfileAsync(Consumer);
                    if (consumerUpdateProfileResult != null)
                    {

                        // The duplicate checks come before IsSuccess, so a result that reports a
                        // duplicate is never applied, even if it is marked successful.
                        if (consumerUpdateProfileResult.IsEmailDuplicate)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_EmailAlreadyExists"));
                        }
                        else if (consumerUpdateProfileResult.IsMobileDuplicate)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_MobileAlreadyExists"));
                        }
                        else if (consumerUpdateProfileResult.IsSuccess)
                        {
                            // The saved consumer is stored in settings and becomes the new
                            // baseline through SetConsumer.
                            App.SettingsService.SetConsumer(consumerUpdateProfileResult.Consumer);
                            SetConsumer(consumerUpdateProfileResult.Consumer);
                            isSaved = true;
                        }
                    }
                    else
                    {
                        IsLoading = false;
                        await CoreMessageDialog.ShowAsync(Translator.Translate("Error"));
                    }
                }

                // Reached after failed validation, a null result, a duplicate, or IsSuccess being
                // false. In each case the edits are discarded by restoring the snapshot.
                if (!isSaved)
                    SetConsumer(OriginalConsumer);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
                OTPResult = null;
            }
        }

        private void Cancel()
        {
            try
            {
                // Reloads from the service, discarding local edits. For a guest it changes
                // nothing.
                GetProfile();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private bool ValidationRules()
        {
            try
            {
                var validationMessages = new List<string>();

                // Trim turns whitespace-only input such as "  " into an empty string, so it counts
                // as missing. A null Name or Email makes Trim throw. That exception is logged here
                // and rethrown to Save's catch.
                if (string.IsNullOrEmpty(Consumer.Name.Trim()))
                    validationMessages.Add(Translator.Translate("LBL_Name") + " " + Translator.Translate("IsRequired"));

                if (string.IsNullOrEmpty(Consumer.Email.Trim()))
                    validationMessages.Add(Translator.Translate("LBL_Email") + " " + Translator.Translate("IsRequired"));

                // Both messages are gathered first, so the user sees every missing field in one
                // dialog.
                if (validationMessages.Count > 0)
                {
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

        private async void OnChangePinTapped()
        {
            // The IsBusy guard stops repeated taps from starting a second navigation while one is
            // in progress.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                // Passes the current Consumer, which may include unsaved edits, with
                // IsRecoveryMode off.
                var navParams = new ChangePinViewModelParameter() { IsRecoveryMode = false, Consumer = this.Consumer };
                await NavigateToAsync<ChangePinViewModel>(navParams);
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

        private async void OnDeleteMyAccountTapped()
        {
            // Uses the same IsBusy guard as the PIN change, and the two share the flag, so neither
            // can start while the other is navigating.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                await NavigateToAsync<DeleteMyAccountViewModel>();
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

        #endregion
    }
}
