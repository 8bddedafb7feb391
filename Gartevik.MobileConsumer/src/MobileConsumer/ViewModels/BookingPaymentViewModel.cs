/*
 * Runs the payment of one booking. On initialization it loads the digital payment methods, and it
 * starts a payment at once when the caller asks for that and no methods came back. Paying reuses
 * the latest open request for the booking or creates one. It then starts a 5-second timer that
 * polls the request and reports when it turns paid or cancelled. Gateway-mode requests open their
 * URL in the browser. IsBusy keeps pay and cancel from running twice at once,
 * IsCheckingPaymentStatus keeps polls from overlapping, and every go-back clears the back stack
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Core.Exceptions;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Core.Services;
using Gartevik.Core.Base;
using Gartevik.Core.Helpers;
using Gartevik.Core.Extensions;
using Gartevik.Shared;
using Gartevik.Shared.Enumerations;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class BookingPaymentViewModel : ViewModelBase
    {
        private Booking _booking;

        private PaymentRequest _paymentRequest;

        /// <summary>
        /// True while a status fetch is in flight, so timer ticks and the check command skip
        /// instead of overlapping.
        /// </summary>
        private bool _isCheckingPaymentStatus;

        private List<PaymentMethod> _paymentMethods;

        #region services

        readonly IPaymentRequestService PaymentRequestService;

        #endregion

        #region properties

        public Booking Booking
        {
            set
            {
                _booking = value;
                OnPropertyChanged();
            }

            get { return _booking; }
        }

        public PaymentRequest PaymentRequest
        {
            set
            {
                _paymentRequest = value;
                OnPropertyChanged();
            }

            get { return _paymentRequest; }
        }

        public List<PaymentMethod> PaymentMethods
        {
            set
            {
                _paymentMethods = value;
                OnPropertyChanged();
            }

            get { return _paymentMethods; }
        }

        public bool IsCheckingPaymentStatus
        {
            set
            {
                _isCheckingPaymentStatus = value;
                OnPropertyChanged();
            }

            get { return _isCheckingPaymentStatus; }
        }

        /// <summary>
        /// Set by OnViewAppearing/OnViewDisappearing. While it is false, the polling timer skips
        /// its check but keeps running.
        /// </summary>
        public bool IsViewInForeground { get; set; }

        #endregion

        #region commands

        public ICommand CommandCancel => new Command(() => OnCancel());

        public ICommand CommandCheckPaymentStatus => new Command(() => CheckPaymentStatus());

        /// <summary>
        /// A null method leaves PaymentModeID and PaymentMethodID unset on any request this
        /// creates.
        /// </summary>
        public ICommand CommandPay => new Command(async () => await OnPay(null));

        public ICommand CommandPaymentMethodTapped => new Command<PaymentMethod>(async (param) => await OnPay(param));

        #endregion

        #region constructor

        public BookingPaymentViewModel(INavigationService navigationService, IPaymentRequestService paymentRequestService) : base(navigationService)
        {
            // Hardware back is disabled through the base flag. Exits from this page go through
            // CommandCancel or the successful-payment path.
            IsHardwareBackButtonDisabled = true;

            PaymentRequestService = paymentRequestService;
        }

        #endregion

        #region overridden methods

        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                await base.InitializeAsync(navigationData);

                // Any other type of navigation data gives null here, so only the base
                // initialization runs.
                var param = (navigationData as BookingPaymentViewModelParameter);

                if (param != null)
                {
                    Booking = param.Booking;

                    await LoadPaymentMethods();

                    // Automatic payment happens only when no digital methods loaded. Otherwise the
                    // user picks one through CommandPaymentMethodTapped.
                    if (param.NavigateToPayment)
                    {
                        if (PaymentMethods == null || !PaymentMethods.Any())
                        {
                            await OnPay(null);
                        }
                    }
                }    
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);

                throw e;
            }
        }

        public override async Task GoBackAsync(object parameter = null, bool isAnimated = true)
        {
            try {
                // Clearing the back stack before going back means the previous page is reached
                // without this page left behind on the stack.
                await RemoveBackStackAsync();

                await base.GoBackAsync(parameter, isAnimated);
            }
            catch (Exception e) {ExceptionHandler.LogException(e);
                throw e;
            }
        }

        public override void OnViewDisappearing()
        {
            try
            {

                base.OnViewDisappearing();

                IsViewInForeground = false;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();

                IsViewInForeground = true;

            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Lists every request for the booking GUID and keeps the last one that is neither
        /// cancelled nor paid. For example, [paid, open A, cancelled, open B] gives B.
        /// PaymentRequest is reset to null first, so it ends up null when nothing is open. A null
        /// list from the service leaves PaymentRequest untouched.
        /// </summary>
        public async Task RetrievePaymentRequest()
        {
            try
            {
                var pr = await PaymentRequestService.ListByTransaction(Booking.GUID);

                if (pr != null)
                {
                    PaymentRequest = null;

                    var _pr = pr.Where(x => x.IsCancelled == false && x.IsPaid == false).LastOrDefault();

                    if (_pr != null)
                    {
                        PaymentRequest = _pr;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Copies the booking into a new request and returns the record the service inserted. Any
        /// exception is handled and yields null, which OnPay reports as an error. A null
        /// paymentMethod leaves the mode and method IDs null.
        /// </summary>
        public async Task<PaymentRequest> CreatePaymentRequest(PaymentMethod paymentMethod, string paymentMobileNumber = null)
        {
            try
            {
                PaymentRequest paymentRequest;

                paymentRequest = new PaymentRequest();
                paymentRequest.SystemTransactionTypeID = (int?)SystemTransactionType.Booking;
                paymentRequest.SystemAccountingTransactionTypeID = (int?)SystemAccountingTransactionType.System_DUE;
                paymentRequest.TransactionID = Booking.ID;
                paymentRequest.TransactionGUID = Booking.GUID;
                paymentRequest.Transaction_TransactionNo = Booking.TransactionNo;
                paymentRequest.Transaction_TransactionDate = Booking.CreatedDate;
                // Amount is the amount still due. Sub and net amounts come from the full price,
                // with VAT fixed at 0.
                paymentRequest.Amount = Booking.AmountDue;
                // With Price null, both sub and net amount become 0 while Amount stays AmountDue.
                // Currency and consumer IDs likewise fall back to 0.
                paymentRequest.Transaction_SubAmount = Booking.Price ?? 0m;
                paymentRequest.Transaction_VatAmount = 0m;
                paymentRequest.Transaction_NetAmount = Booking.Price ?? 0m;
                paymentRequest.Reference = Booking.TransactionNo;
                paymentRequest.CurrencyID = Booking.CurrencyID ?? 0;
                paymentRequest.Currency_Symbol = Booking.Currency_Symbol;
                paymentRequest.ConsumerID = Booking.ConsumerID ?? 0;
                paymentRequest.TenantID = Booking.TenantID;
                paymentRequest.TenantOutletID = Booking.TenantOutletID;
                paymentRequest.ApplicationVersion = Functions.GetApplicationVersion();

                paymentRequest.PaymentModeID = paymentMethod?.PaymentModeID;
                paymentRequest.PaymentMethodID = paymentMethod?.ID;

                paymentRequest.PaymentMobileNumber = paymentMobileNumber;

                return await PaymentRequestService.Insert(paymentRequest);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);

                return null;
            }
        }

        void StartPaymentStatusCheckTask()
        {
            try
            {
                // Returning true keeps the timer alive. While the view is hidden or the app is
                // asleep, a tick does nothing but return true, so polling resumes once the page is
                // visible again.
                Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                {
                    if (!IsViewInForeground || BaseApp.IsAppOnSleep) { return true; }

                    CheckPaymentStatus();

                    // The timer stops once the current request reads paid or cancelled.
                    // CheckPaymentStatus returns at its first await, so a change found on this
                    // tick's fetch only stops the timer on the next tick, 5 seconds later.
                    return !(PaymentRequest.IsPaid || PaymentRequest.IsCancelled);
                });
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        async void CheckPaymentStatus()
        {
            // Skips when a check is already running, when pay or cancel holds IsBusy, or when no
            // saved request with an ID exists yet.
            if (IsCheckingPaymentStatus || IsBusy || PaymentRequest?.ID == null)
            {
                return;
            }

            try
            {
                IsCheckingPaymentStatus = true;

                PaymentRequest pr = null;

                try
                {
                    pr = await PaymentRequestService.GetRecord(PaymentRequest.GUID);
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Hides any loading indicator whether the fetch succeeded or threw.
                    CoreMessageDialog.HideLoading();
                }

                if (pr == null)
                {
                    await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_ErrorOccured"), "", "OK");
                }
                else
                {
                    // Reacts only to a change from the local copy, so later polls of an
                    // already-replaced request do nothing. Paid is tested first, so a record
                    // flagged both paid and cancelled counts as paid.
                    if (pr.IsPaid && PaymentRequest.IsPaid == false)
                    {
                        PaymentRequest = pr;

                        OnSuccessfulPayment();
                    }
                    else if (pr.IsCancelled && PaymentRequest.IsCancelled == false)
                    {
                        PaymentRequest = pr;

                        OnCancelledPayment();
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsCheckingPaymentStatus = false;
            }
        }

        async void OnSuccessfulPayment()
        {
            try
            {
                await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_Booking_Paid"), "", "OK");

                await RemoveBackStackAsync();

                // Passes the paid request back as the navigation parameter for the previous page.
                await GoBackAsync(PaymentRequest, true);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        async void OnCancelledPayment()
        {
            try
            {
                await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_Booking_PaymentCancelled"), "", "OK");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        async void OnCancel()
        {
            // Shares IsBusy with OnPay, so cancel is ignored while a payment is being requested.
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                await RemoveBackStackAsync();

                await GoBackAsync(null, true);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// An existing request that is not cancelled is reused without creating a new one or
        /// starting another timer. Only the gateway step runs for it. Otherwise the server is asked
        /// for an open request, and one is created only if none exists. Early returns still pass
        /// through finally, which clears IsBusy and the loading indicator.
        /// </summary>
        async Task OnPay(PaymentMethod paymentMethod)
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                CoreMessageDialog.ShowLoading(Translator.Translate("LOADING_RequestingPayment"));

                if (PaymentRequest == null || PaymentRequest.IsCancelled == true)
                {
                    await RetrievePaymentRequest();

                    if (PaymentRequest == null)
                    {
                        string mobileNumber = null;

                        // Collection mode needs a mobile number. The prompt starts from the stored
                        // settings mobile, with at most 20 characters.
                        if (paymentMethod != null && paymentMethod.PaymentModeID == (int)PaymentMode.Collection)
                        {
                            mobileNumber = await CoreMessageDialog.PromptStringAsync(Translator.Translate("MSG_PaymentRequest_EnterMobileNumber"), paymentMethod.Description, initialValue: App.SettingsService.Mobile, inputType: InputType.Phone, maxLength: 20);

                            // A null or empty entry aborts before any request is created.
                            if (mobileNumber.EmptyIfNull().Length <= 0)
                            {
                                return;
                            }
                        }

                        CoreMessageDialog.ShowLoading(Translator.Translate("LOADING_RequestingPayment"));

                        var pr = await CreatePaymentRequest(paymentMethod, mobileNumber);

                        if (pr == null)
                        {
                            CoreMessageDialog.Show(Translator.Translate("MSG_ErrorOccured"), "", "OK");

                            return;
                        }

                        PaymentRequest = pr;
                    }

                    // Polling starts whether the request was found on the server or newly created.
                    StartPaymentStatusCheckTask();
                }

                // Only gateway-mode requests open a browser. Other modes learn the outcome only
                // through status polling.
                if (PaymentRequest.PaymentModeID.GetValueOrDefault() == (int)PaymentMode.PaymentGateway) 
                {
                    NavigateToPaymentGateway();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;

                CoreMessageDialog.HideLoading();
            }
        }

        /// <summary>
        /// Opens the request URL only when it is non-empty. OnPay does not await this, so its
        /// finally can run before the browser opens.
        /// </summary>
        async void NavigateToPaymentGateway()
        {
            try
            {
                if (PaymentRequest?.Interface_PaymentRequestUrl.EmptyIfNull().Length > 0)
                {
                    await Browser.OpenAsync(PaymentRequest.Interface_PaymentRequestUrl);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        async Task LoadPaymentMethods()
        {
            try
            {
                CoreMessageDialog.ShowLoading();

                // Builds the filter "PaymentMode_IsDigitalPayment:equals:1", limiting the list to
                // methods of digital payment modes.
                var search = $"{"PaymentMode_IsDigitalPayment"}{":equals:"}{1}";

                var paymentMethods = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<PaymentMethod>(search);

                // A null result keeps any list already loaded.
                if (paymentMethods != null)
                {
                    PaymentMethods = paymentMethods;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                CoreMessageDialog.HideLoading();
            }
        }

        #endregion
    }
}
