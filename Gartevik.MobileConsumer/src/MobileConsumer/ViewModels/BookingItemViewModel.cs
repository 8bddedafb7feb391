/*
 * Shows one booking item received through navigation and, when the book-now command runs, fetches
 * that item's outlet and opens the new booking page with both. InitializeAsync must have stored an
 * item before the command runs, because OnBookNow reads BookingItem.TenantOutletID.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class BookingItemViewModel : ViewModelBase
    {
        private BookingItem _bookingItem;
        public BookingItem BookingItem
        {
            get { return _bookingItem; }
            set
            {
                _bookingItem = value;
                OnPropertyChanged(nameof(BookingItem));
            }
        }

        public ICommand CommandBookNow => new Command(() => OnBookNow());

        public BookingItemViewModel(INavigationService navigationService) : base(navigationService)
        {

        }

        /// <summary>
        /// The item is taken only when the navigation data is a BookingItem. Any other value, null
        /// included, leaves the current item as it was, and base initialisation still runs. Errors
        /// are logged and then thrown again to the caller.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                var payload = navigationData as BookingItem;
                if (payload != null)
                {
                    BookingItem = payload;
                }

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async void OnBookNow()
        {
            try
            {
                // IsBusy stays set through both the outlet fetch and the navigation. The finally
                // block clears it whether either of them succeeds or fails.
                IsBusy = true;
                // The new booking page takes the item with its outlet, as the browse screen passes it.
                await NavigateToAsync<NewBookingViewModel>(new NewBookingViewModelParameter
                {
                    SelectedBookingItem = BookingItem,
                    Outlet = await ViewModelLocator.Resolve<IGenericService>().GetItemLiveAsync<TenantOutlet>(BookingItem.TenantOutletID)
                });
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
