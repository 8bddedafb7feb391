/*
 * Holds the booking, its item and the tapped session for a summary popup, all set from the
 * navigation parameter. Its book-now command writes the session's ID into the booking, closes the
 * popup, then opens the booking form with the booking and the item. IsBusy keeps a second tap from
 * running these steps twice.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Models;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// Summary of a session tapped on the new booking page. Booking it ties the booking to the
    /// session and goes on to the booking form (NewBookingPopupViewModel), as the page's own
    /// "book now" does for the other patterns.
    /// </summary>
    public class BookingSessionSummaryPopupViewModel : ViewModelBase
    {
        #region Properties

        private Booking _booking;
        public Booking Booking
        {
            get => _booking;
            set
            {
                _booking = value;
                OnPropertyChanged(nameof(Booking));
            }
        }

        private BookingItem _bookingItem;
        public BookingItem BookingItem
        {
            get => _bookingItem;
            set
            {
                _bookingItem = value;
                OnPropertyChanged(nameof(BookingItem));
            }
        }

        private Event _selectedEvent;
        public Event SelectedEvent
        {
            get => _selectedEvent;
            set
            {
                _selectedEvent = value;
                OnPropertyChanged(nameof(SelectedEvent));
            }
        }

        /// <summary>
        /// A new Command is built each time this property is read; a repeat tap while busy does
        /// nothing because BookNowAsync checks IsBusy.
        /// </summary>
        public ICommand CommandBookNow => new Command(async () => await BookNowAsync());

        #endregion

        #region Constructor

        public BookingSessionSummaryPopupViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        #endregion

        #region Overidden Methods

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Any other navigation data leaves the three properties as they were, so
                // BookNowAsync returns at once while Booking or SelectedEvent is null.
                if (navigationData is BookingSessionSummaryPopupViewModelParameter param)
                {
                    Booking = param.Booking;
                    BookingItem = param.BookingItem;
                    SelectedEvent = param.SelectedEvent;
                }
                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                // Unlike BookNowAsync, a failure while taking the parameter is logged and then
                // rethrown to the caller.
                throw ex;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Closes the summary first, so the booking form opens over the new booking page.
        /// </summary>
        private async Task BookNowAsync()
        {
            // BookingItem is not checked here; if it is null, it is passed on as null.
            if (IsBusy || Booking == null || SelectedEvent == null)
                return;

            try
            {
                IsBusy = true;
                // The session's ID is written into the shared Booking object, so the booking form
                // receives it through the same instance.
                Booking.EventID = SelectedEvent.ID;

                var viewModelParameter = new NewBookingPopupViewModelParameter
                {
                    Booking = Booking,
                    BookingItem = BookingItem
                };
                // If closing fails, Booking.EventID stays set even though the form never opens.
                await GoBackAsync();
                await NavigateToAsync<NewBookingPopupViewModel>(viewModelParameter);
            }
            catch (Exception ex)
            {
                // A failure is handled here rather than rethrown, so the command's async lambda
                // does not end with an unhandled exception, and the finally block resets IsBusy
                // either way.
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
