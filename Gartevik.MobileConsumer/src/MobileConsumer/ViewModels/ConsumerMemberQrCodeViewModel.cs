/*
 * Shows the signed-in consumer's membership QR code and profile, rebuilding both every time the
 * view appears. GetProfile skips guests entirely. For other users it encrypts a payload of the QR
 * code type number, the current UTC time and the consumer GUID, joined by semicolons, into
 * QrCodeValue, then loads the profile into Consumer. IsBusy covers the whole refresh and is
 * cleared in the finally block.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Exceptions = Gartevik.Core.Exceptions;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class ConsumerMemberQrCodeViewModel : ViewModelBase
    {
        #region Properties
        private string _qrCodeValue;
        private Consumer _consumer;


        public string QrCodeValue
        {
            get => _qrCodeValue;
            set { _qrCodeValue = value; OnPropertyChanged(); }
        }
        public Consumer Consumer
        {
            get => _consumer;
            set { _consumer = value; OnPropertyChanged(); }
        }

        #endregion

        #region Commands
        #endregion

        #region Constructor
        public ConsumerMemberQrCodeViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public override void OnViewAppearing()
        {
            try
            {
                // The QR code is regenerated on each appearance so that its embedded timestamp is
                // current.
                base.OnViewAppearing();

                GetProfile();
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
        }
        #endregion

        #region Events

        #endregion

        #region Load data
        private async void GetProfile()
        {
            // Guests return before IsBusy is set, so QrCodeValue and Consumer keep whatever they
            // held.
            if (App.SettingsService.IsGuestUser == true)
            {
                return;
            }

            try
            {
                IsBusy = true;
                // Cleared first so that no earlier code remains shown when the GUID is empty or
                // encryption throws.
                QrCodeValue = null;

                if (App.SettingsService.ConsumerGUID.Length > 0)
                {
                    // The timestamp uses the invariant culture and a fixed yyyy/MM/dd HH:mm:ss
                    // pattern, so the payload text is the same whatever the device locale.
                    string encryptionData = $"{(int)QrCodeType.Consumer};{DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)};" +
                        $"{App.SettingsService.ConsumerGUID}";

                    QrCodeValue = Encryption.Encrypt(encryptionData, "YOUR_QR_CODE_ENCRYPTION_KEY");
                }

                var serviceResult = await ViewModelLocator.Resolve<IConsumerService>().GetProfileAsync();

                // A null result or an ID of 0 or less is treated as no profile, and an empty
                // Consumer is bound instead of null.
                if (serviceResult != null && serviceResult.ID > 0)
                {
                    Consumer = serviceResult;
                }
                else
                {
                    Consumer = new Consumer();
                }
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
