/*
 * Lets the signed-in consumer ask for their account to be deleted. InitializeAsync builds a
 * ConsumerMemberDelete holding the GUID parsed from settings, and the bound view fills in its
 * Comments. The submit command checks that a reason was given and sends the request through the
 * resolved IConsumerMemberDeleteService. It then reports a pending delete, an error or success in
 * a dialog, and goes back only after success. IsBusy stops a second tap from starting either
 * command while one is already running.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Models;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class DeleteMyAccountViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Backing field that stays null when the stored consumer GUID cannot be parsed, and submit
        /// then returns without calling the service.
        /// </summary>
        private ConsumerMemberDelete _consumerMemberDelete;
        public ConsumerMemberDelete ConsumerMemberDelete
        {
            get { return _consumerMemberDelete; }
            set
            {
                _consumerMemberDelete = value;
                OnPropertyChanged("ConsumerMemberDelete");
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// Each read of these properties returns a new Command wrapping an async void handler, so
        /// failures are caught inside the handlers themselves.
        /// </summary>
        public ICommand CommandCancelTapped
        {
            get
            {
                return new Command(() => OnCancelTapped());
            }
        }
        public ICommand CommandSubmitTapped
        {
            get
            {
                return new Command(() => OnSubmitTapped());
            }
        }
        #endregion

        #region Constructor
        public DeleteMyAccountViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }
        #endregion

        #region Overrides
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                Guid consumerGuid;
                // TryParse fails on a null, empty or malformed setting, and in that case
                // ConsumerMemberDelete is left unassigned.
                if(Guid.TryParse(App.SettingsService.ConsumerGUID, out consumerGuid))
                {
                    ConsumerMemberDelete = new ConsumerMemberDelete { ConsumerGUID = consumerGuid };
                }
                await base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                // Failures from parsing or base initialization are handled here and not rethrown,
                // so the page still opens.
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion

        #region Methods
        private async void OnCancelTapped()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;

                await GoBackAsync();
            }
            catch (Exception ex)
            {
                // A failed back navigation is reported, and finally still releases IsBusy.
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnSubmitTapped()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;

                // Returning inside try still runs the finally block, so IsBusy is cleared on this
                // path too.
                if (this.ConsumerMemberDelete == null)
                {
                    return;
                }

                // Comments carries the deletion reason; if it is null or empty, the dialog shows
                // the reason label followed by the required text, and no request is sent.
                if (string.IsNullOrEmpty(this.ConsumerMemberDelete.Comments))
                {
                    CoreMessageDialog.Show(Translator.Translate("LBL_DeleteAccountReason") + " " + Translator.Translate("IsRequired"));
                    return;
                }

                IsLoading = true;

                // The service is resolved on each submit; a null result ends the flow without any
                // message.
                var result = await ViewModelLocator.Resolve<IConsumerMemberDeleteService>().Submit(this.ConsumerMemberDelete);

                IsLoading = false;
                IsBusy = true;

                if (result == null)
                {
                    return;
                }

                // For a result that is not valid, IsPendingDelete selects its own message;
                // otherwise the generic error is shown, with the error code appended after a blank
                // line when InvalidMessage is not empty, e.g. InvalidMessage "X" gives "<error>",
                // a blank line, then "<code label>: X".
                if (!result.IsValid)
                {
                    if (result.IsPendingDelete)
                    {
                        await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_AccountDeletePending"));
                    }
                    else
                    {
                        // The ?? "" keeps the concatenation below working if the translation comes
                        // back null.
                        var message = Translator.Translate("MSG_ErrorOccured") ?? "";
                        if (result.InvalidMessage.EmptyIfNull().Length > 0)
                        {
                            var errorCode_Message = Translator.Translate("MSG_ErrorCode") + ": " + result.InvalidMessage;
                            message += Environment.NewLine + Environment.NewLine + errorCode_Message;
                        }

                        await CoreMessageDialog.ShowAsync(message);
                    }
                    return;
                }

                // Only a valid result gets here; the success dialog is awaited before navigating
                // back, so the user sees it first.
                await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_AccountDeleteSuccess"));

                await this.GoBackAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // Both flags are reset on every exit, including the early returns and caught
                // exceptions.
                IsLoading = false;
                IsBusy = false;
            }
        }
        #endregion
    }
}
