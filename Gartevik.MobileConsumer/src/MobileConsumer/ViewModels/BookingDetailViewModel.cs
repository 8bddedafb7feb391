/*
 * Shows one booking on a mobile screen and turns the user's taps into booking actions: cancel,
 * reschedule, review, pay, call, email and open a map. InitializeAsync takes the navigation data,
 * which is either a parameter object carrying the booking and a pro flag or a bare Booking, and
 * starts loading the booking item and tenant outlet in the background. The command handlers then
 * read the shared Booking, IsPro, IsEventBooking, BookingItem and TenantOutlet state, call
 * booking, event-attendance or generic services resolved from ViewModelLocator, and show
 * translated dialogs. Each handler checks IsBusy first and sets it, so only one action runs at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models.Base;
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// View model for the booking detail page; its bindable properties raise change notifications
    /// through OnPropertyChanged from the base class.
    /// </summary>
    public class BookingDetailViewModel : Core.Base.ViewModelBase
    {
        #region Private Members
        private Booking _booking;
        private bool _isPro;
        /// <summary>
        /// Backing field for IsEventBooking; InitializeAsync sets it from the booking's event link.
        /// </summary>
        private bool _canReschedule;
        #endregion

        #region Public Properties
        public Booking Booking
        {
            get => _booking;
            set
            {
                _booking = value;
                OnPropertyChanged(nameof(Booking));
            }
        }
        public bool IsPro
        {
            get => _isPro;
            set
            {
                _isPro = value;
                OnPropertyChanged(nameof(IsPro));
            }
        }
        /// <summary>
        /// True when the booking belongs to an event (EventID &gt; 0). It decides whether
        /// cancelling goes through the booking service or posts a non-attending event attendance.
        /// </summary>
        public bool IsEventBooking
        {
            get => _canReschedule;
            set
            {
                _canReschedule = value;
                OnPropertyChanged(nameof(IsEventBooking));
            }
        }
        /// <summary>
        /// Filled in the background by LoadBookingItem, so it can still be null while a command
        /// runs; the cancel and reschedule handlers then skip the AllowMemberBooking check.
        /// </summary>
        public BookingItem BookingItem { get; set; }
        public Event Event { get; set; }
        public TenantOutlet TenantOutlet { get; set; }
        /// <summary>
        /// This passes through App.IsGartevikApp so the view can bind to it.
        /// </summary>
        public bool IsGartevikApp => App.IsGartevikApp;
        #endregion

        #region Constructor
        public BookingDetailViewModel(Core.Services.INavigationService navigationService) : base(navigationService)
        {
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Awaits the base initialisation first, then copies in whatever was passed; any exception
        /// is passed to ExceptionHandler instead of being thrown to the caller.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                await base.InitializeAsync(navigationData);

                // Passed Data Model
                if (navigationData is BookingDetailViewModelParameter data)
                {
                    Booking = data.Booking;
                    IsPro = data.IsPro;
                    // EventID is nullable; a null EventID compares as false here, so a booking
                    // with no event counts as a normal booking.
                    IsEventBooking = (data.Booking.EventID > 0);
                    // Both loads are async void calls that are not awaited, so InitializeAsync
                    // returns before BookingItem and TenantOutlet arrive.
                    LoadBookingItem();
                    LoadTenantOutlet();
                }
                else if (navigationData is Booking refreshedBooking)
                {
                    // A bare Booking replaces only the booking itself; IsPro, IsEventBooking,
                    // BookingItem and TenantOutlet keep the values from the earlier
                    // parameter-based initialisation.
                    Booking = refreshedBooking;
                }

                // Show extra cells when new booking is passed into VM
                if (Booking != null)
                {
                    // Each section is opened only when its list has at least one entry. The flags
                    // are never set back to false here, so a section opened earlier stays open
                    // after a refresh with an empty list.
                    if ((Booking.BookingProducts != null) && (Booking.BookingProducts.Count > 0))
                        IsProductsExpanded = true;

                    if ((Booking.BookingParticipants != null) && (Booking.BookingParticipants.Count > 0))
                        IsParticipantsExpanded = true;

                    if ((Booking.BookingPayments != null) && (Booking.BookingPayments.Count > 0))
                        IsPaymentsExpanded = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion

        #region Command Action Methods
        /// <summary>
        /// Cancel the booking and navigate back
        /// </summary>
        private async void OnCancelBooking()
        {
            // IsBusy guards against re-entry from repeated taps. The finally block clears
            // IsLoading, which clears IsBusy too.
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                if (BookingItem != null)
                {
                    // Blocks cancelling when the loaded booking item does not allow member
                    // bookings; the early return still runs the finally block.
                    if (!BookingItem.AllowMemberBooking)
                    {
                        await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingItemNotAllowed_CannotCancelReschedule"));
                        return;
                    }
                }

                // Nothing happens if the user answers No; the handler falls through to the finally
                // block.
                bool answer = await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_ConfirmCancelBooking"), Translator.Translate("MSG_ConfirmCancelBooking_Title"), Translator.Translate("Yes"), Translator.Translate("No"));
                if (answer)
                {
                    IsLoading = true;
                    // Normal bookings are cancelled by GUID through the booking service. Event
                    // bookings are cancelled by recording that the consumer no longer attends.
                    if (!IsEventBooking)
                    {
                        BookingApiResult_Cancel apiResult =
                            await ViewModelLocator.Resolve<Services.IBookingService>().CancelBooking(this.Booking.GUID);

                        // A null result shows no message and does not navigate; the page stays as
                        // it is.
                        if (apiResult != null)
                        {
                            // IsBusy is cleared before the dialogs so the page is not left busy
                            // while a dialog waits for the user.
                            IsBusy = false;
                            if (apiResult.IsSuccessful)
                            {
                                await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingHasBeenCancelled"));
                                // The cancel result's Data goes back to the previous page along
                                // with the navigation.
                                await GoBackAsync(apiResult.Data, true);
                            }
                            else
                            {
                                await CoreMessageDialog.ShowAsync(apiResult.ErrorMessage, Translator.Translate("Invalid"));
                            }
                        }
                    }
                    else
                    {
                        // Marks the current consumer as not attending with zero seats; a null
                        // EventID is sent as 0.
                        EventAttendance eventAttendance = new EventAttendance()
                        {
                            ConsumerID = App.SettingsService.ConsumerID,
                            EventID = Booking.EventID ?? 0,
                            IsAttending = false,
                            NbOfSeats = 0
                        };

                        eventAttendance =
                            await ViewModelLocator.Resolve<Services.IEventAttendanceService>().InsertOrUpdate(
                                eventAttendance);
                        // A null attendance result shows nothing. Otherwise the page goes back
                        // with no data, unlike the normal cancel path.
                        if (eventAttendance != null)
                        {
                            await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingHasBeenCancelled"));
                            await GoBackAsync(null, true);
                        }
                    }
                }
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
        /// <summary>
        /// Reschedule the booking and navigate to new booking page
        /// </summary>
        private async void OnRescheduleBooking()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                if (BookingItem != null)
                {
                    if (!BookingItem.AllowMemberBooking)
                    {
                        await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingItemNotAllowed_CannotCancelReschedule"));
                        return;
                    }
                }

                // Passes the current booking as UpdatingBooking so the new-booking page edits it
                // instead of creating a new one; Outlet and SelectedBookingItem may still be null
                // if their background loads have not finished.
                NewBookingViewModelParameter newBookingViewModelParameter = new NewBookingViewModelParameter()
                {
                    IsPro = this.IsPro,
                    Outlet = this.TenantOutlet,
                    SelectedBookingItem = this.BookingItem,
                    UpdatingBooking = this.Booking
                };

                await NavigateToAsync<NewBookingViewModel>(newBookingViewModelParameter);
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
        /// <summary>
        /// Submit review for booking
        /// </summary>
        private async void OnSubmitReview()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // A missing rating counts as 0, so both null and 0 show the toast and return; a
                // rating of 3 goes on to submit.
                if (Booking.ConsumerRating.GetValueOrDefault(0) <= 0)
                {
                    Services.MessageDialog.Toast(Translator.Translate("MSG_RatingMissing"));
                    return;
                }

                IsLoading = true;
                Booking updatedBooking = await ViewModelLocator.Resolve<Services.IBookingService>().SubmitReview(Booking);
                if (updatedBooking != null)
                {
                    // Cleared before the confirmation dialog, as in the cancel path; a null result
                    // from SubmitReview leaves the page without any message.
                    IsBusy = false;
                    await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_BookingRatingSubmitted"));
                    await GoBackAsync(updatedBooking, true);
                }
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
        /// <summary>
        /// Call Pro's mobile or Outlet's Phone
        /// </summary>
        private void OnPhone()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // Pros contact the booking's client; other users contact the booking's outlet.
                if (IsPro)
                {
                    // EmptyIfNull is used only for the length check, so a null number and an empty
                    // number are handled the same way: both show the message.
                    string mobile = Booking.ContactMobile.EmptyIfNull();
                    if (mobile.Length <= 0)
                    {
                        // The translated message has a {0} placeholder, which is replaced with the
                        // contact's name; for example a message "{0} has no mobile" becomes that
                        // sentence with the client's name in place of {0}.
                        CoreMessageDialog.Show(Translator.Translate("MSG_ClientNoMobile").Replace("{0}", Booking.ContactName));
                        return;
                    }

                    // The raw ContactMobile is passed on; the check above has already ruled out
                    // null and empty.
                    Functions.PlacePhoneCall(Booking.ContactMobile);
                }
                else
                {
                    string phone = Booking.TenantOutlet_Phone.EmptyIfNull();
                    if (phone.Length <= 0)
                    {
                        CoreMessageDialog.Show(Translator.Translate("MSG_OutletNoPhone").Replace("{0}", Booking.TenantOutlet_Name));
                        return;
                    }

                    Functions.PlacePhoneCall(Booking.TenantOutlet_Phone);
                }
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
        /// <summary>
        /// Email to Pro or Booking Outlet
        /// </summary>
        private async void OnEmail()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                if (IsPro)
                {
                    string email = Booking.ContactEmail.EmptyIfNull();
                    if (email.Length <= 0)
                    {
                        await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_ClientNoEmail").Replace("{0}", Booking.ContactName));
                        return;
                    }

                    // Opens an email with an empty subject and body, addressed only to the
                    // client's email.
                    await Functions.SendEmail("", "", new List<string>() { Booking.ContactEmail });
                }
                else
                {
                    string email = Booking.TenantOutlet_Email.EmptyIfNull();
                    if (email.Length <= 0)
                    {
                        await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_OutletNoEmail").Replace("{0}", Booking.TenantOutlet_Name));
                        return;
                    }

                    // Same as the pro branch, but addressed to the outlet's email address.
                    await Functions.SendEmail("", "", new List<string>() { Booking.TenantOutlet_Email });
                }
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
        /// <summary>
        /// Open map for Booking's Outlet
        /// </summary>
        private async void OnMap()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // Both coordinates must be present; if either one is missing, the
                // outlet-has-no-location message is shown instead of the map.
                if (!Booking.TenantOutlet_Latitude.HasValue || !Booking.TenantOutlet_Longitude.HasValue)
                {
                    await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_OutletNoLocation").Replace("{0}", Booking.TenantOutlet_Name));
                    return;
                }

                // The casts cannot fail here because the check above has confirmed that both
                // values are present.
                await Functions.OpenMapAsync((double)Booking.TenantOutlet_Latitude, (double)Booking.TenantOutlet_Longitude);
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
        /// <summary>
        /// Payment
        /// </summary>
        private async void OnPay()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // NavigateToPayment is set so the payment page receives the whole booking together
                // with the flag that it should go to payment.
                BookingPaymentViewModelParameter bookingPaymentViewModelParameter = new BookingPaymentViewModelParameter()
                {
                    Booking = Booking,
                    NavigateToPayment = true
                };

                await NavigateToAsync<BookingPaymentViewModel>(bookingPaymentViewModelParameter);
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

        #region Async Tasks
        /// <summary>
        /// Runs without being awaited from InitializeAsync; BookingItemID of 0 or less leaves
        /// BookingItem as it was.
        /// </summary>
        private async void LoadBookingItem()
        {
            try
            {
                if (Booking.BookingItemID > 0)
                    BookingItem = await ViewModelLocator.Resolve<Services.IGenericService>().GetItemLiveAsync<BookingItem>(Booking.BookingItemID);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Loads the linked event only when EventID is present and positive. The cast to int is
        /// therefore made only on a value already checked.
        /// </summary>
        private async void LoadEvent()
        {
            try
            {
                if (Booking.EventID.GetValueOrDefault(0) > 0)
                {
                    Event ev = await ViewModelLocator.Resolve<Services.IGenericService>().GetItemLiveAsync<Event>((int)Booking.EventID);
                    Event = ev;
                }
                    
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        private async void LoadTenantOutlet()
        {
            try
            {
                // Unlike the other loads, this one has no guard on the ID; the service gets
                // TenantOutletID whatever its value.
                TenantOutlet = await ViewModelLocator.Resolve<Services.IGenericService>().GetItemLiveAsync<TenantOutlet>(Booking.TenantOutletID);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion

        #region ICommands
        /// <summary>
        /// Each read of these properties builds a new Command, and each Command wraps an async void
        /// handler, so the view does not wait for the action to finish.
        /// </summary>
        public ICommand CommandCancelBooking => new Xamarin.Forms.Command(() => OnCancelBooking());
        public ICommand CommandRescheduleBooking => new Xamarin.Forms.Command(() => OnRescheduleBooking());
        public ICommand CommandPhone => new Xamarin.Forms.Command(() => OnPhone());
        public ICommand CommandEmail => new Xamarin.Forms.Command(() => OnEmail());
        public ICommand CommandMap => new Xamarin.Forms.Command(() => OnMap());
        public ICommand CommandSubmitReview => new Xamarin.Forms.Command(() => OnSubmitReview());
        public ICommand CommandPay => new Xamarin.Forms.Command(() => OnPay());
        #endregion
        /// <summary>
        /// Expansion state of the participants section; InitializeAsync opens it when the booking
        /// has participants.
        /// </summary>
        private bool _isParticipantsExpanded;
        public bool IsParticipantsExpanded
        {
            get => _isParticipantsExpanded;
            set
            {
                _isParticipantsExpanded = value;
                OnPropertyChanged(nameof(IsParticipantsExpanded));
            }
        }
        /// <summary>
        /// Expansion state of the products section; InitializeAsync opens it when the booking has
        /// products.
        /// </summary>
        private bool _isProductsExpanded;
        public bool IsProductsExpanded
        {
            get => _isProductsExpanded;
            set
            {
                _isProductsExpanded = value;
                OnPropertyChanged(nameof(IsProductsExpanded));
            }
        }
        /// <summary>
        /// Expansion state of the payments section; InitializeAsync opens it when the booking has
        /// payments.
        /// </summary>
        private bool _isPaymentsExpanded;
        public bool IsPaymentsExpanded
        {
            get => _isPaymentsExpanded;
            set
            {
                _isPaymentsExpanded = value;
                OnPropertyChanged(nameof(IsPaymentsExpanded));
            }
        }
    }

}
