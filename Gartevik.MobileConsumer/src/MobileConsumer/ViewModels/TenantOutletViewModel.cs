/*
 * Shows a tenant outlet and lets the consumer book its items, toggle it as a favourite, and call,
 * email or map it. InitializeAsync passes a TenantOutlet from navigation to LoadOutlet, which
 * stores it in Outlet and then fills its BookingItems and IsFavorite from two live searches.
 * Selecting a booking item opens NewBookingViewModel with the item, the outlet and, for grouped
 * items, the other items of the same group. The contact, favourite and booking handlers all read
 * Outlet, so they rely on LoadOutlet having assigned it. IsBusy keeps most handlers from
 * overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class TenantOutletViewModel : ViewModelBase
    {
        #region Fields
        private TenantOutlet _outlet;
        public TenantOutlet Outlet
        {
            get { return _outlet; }
            set
            {
                _outlet = value;
                OnPropertyChanged("Outlet");
            }
        }
        #endregion

        #region Commands
        public ICommand CommandBookingItemSelected
        {
            get
            {
                // The command parameter is the tapped BookingItem; the handler ignores null.
                return new Command<BookingItem>((param) => OnBookingItemSelected(param));
            }
        }
        public ICommand CommandAddRemoveFavorites
        {
            get
            {
                return new Command(() => OnAddRemoveFavorites());
            }
        }
        public ICommand CommandPhone
        {
            get
            {
                return new Command(() => OnPhone());
            }
        }
        public ICommand CommandEmail
        {
            get
            {
                return new Command(() => OnEmail());
            }
        }
        public ICommand CommandMap
        {
            get
            {
                return new Command(() => OnMap());
            }
        }
        #endregion

        #region Constructor
        public TenantOutletViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// LoadOutlet is async void, so this returns the base task without waiting for the
        /// searches: Outlet is set before LoadOutlet's first await, but BookingItems and IsFavorite
        /// arrive later.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Any other navigation data leaves Outlet unassigned and loads nothing.
                var outlet = navigationData as TenantOutlet;
                if (outlet != null)
                {
                    LoadOutlet(outlet);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return base.InitializeAsync(navigationData);
        }
        #endregion

        #region Methods
        private async void LoadOutlet(TenantOutlet outlet)
        {
            try
            {
                IsLoading = true;

                Outlet = outlet;

                var service = ViewModelLocator.Resolve<IGenericService>();

                //Get Booking Items
                var search = $"(({nameof(BookingItem.TenantOutletID)}:equals:{Outlet.ID}):and:({nameof(Models.BookingItem.IsActive)}:equals:1))";
                // The search keeps items for this outlet with IsActive 1, e.g. outlet ID 42 gives
                // "((TenantOutletID:equals:42):and:(IsActive:equals:1))"; the result replaces
                // Outlet.BookingItems.
                var bookingItems = await service.GetItemsLiveAsync_Search<BookingItem>(search);
                Outlet.BookingItems = bookingItems;

                //Favorite Status
                search = $"(({nameof(ConsumerFavoriteTenantOutlet.TenantOutletID)}:equals:{Outlet.ID}):and:" +
                    $"({nameof(ConsumerFavoriteTenantOutlet.ConsumerID)}:equals:{App.SettingsService.ConsumerID}):and:" +
                    $"({nameof(ConsumerFavoriteTenantOutlet.IsDeleted)}:equals:0))";
                // Looks for a favourite record for this outlet and the consumer ID from settings
                // with IsDeleted 0; any match sets IsFavorite, while a null or empty result clears
                // it.
                var favorite = await service.GetItemsLiveAsync_Search<ConsumerFavoriteTenantOutlet>(search);
                if (favorite != null && favorite.Count > 0)
                {
                    Outlet.IsFavorite = true;
                }
                else
                {
                    Outlet.IsFavorite = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // The loading indicator is cleared whether the searches succeed or throw.
                IsLoading = false;
            }
        }

        private async void OnBookingItemSelected(BookingItem bookingItem)
        {
            if (IsBusy || bookingItem == null)
            {
                return;
            }

            try
            {
                IsBusy = true;

                var navigationParameter = new NewBookingViewModelParameter();
                navigationParameter.SelectedBookingItem = bookingItem;
                navigationParameter.Outlet = Outlet;

                // A null or zero BookingItemGroupID counts as ungrouped; otherwise every outlet
                // item with the same group ID is passed, including the selected one, e.g. selected
                // group 3 with item groups 3, 3, 5 gives two items.
                if (bookingItem.BookingItemGroupID.GetValueOrDefault(0) > 0)
                {
                    navigationParameter.SimilarBookingItems = Outlet.BookingItems
                       .Where(x => x.BookingItemGroupID == bookingItem.BookingItemGroupID).ToList();
                }

                // IsBusy stays set until the navigation finishes, so repeated taps during the push
                // are dropped.
                await NavigateToAsync<NewBookingViewModel>(navigationParameter);

                bookingItem = null;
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

        private async void AddFavorites()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsLoading = true;

                var service = ViewModelLocator.Resolve<TenantOutletService>();

                // The request carries only TenantOutletID; IsFavorite becomes true only when the
                // service returns a non-null result.
                var favoriteResult = await service.AddFavoritesAsync(new ConsumerFavoriteTenantOutlet { TenantOutletID = Outlet.ID });
                if (favoriteResult != null)
                {
                    Outlet.IsFavorite = true;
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

        private async void RemoveFavorites()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsLoading = true;

                var service = ViewModelLocator.Resolve<TenantOutletService>();

                // Mirrors AddFavorites: IsFavorite is cleared only when the removal returns a
                // non-null result.
                var favoriteResult = await service.RemoveFavoritesAsync(new ConsumerFavoriteTenantOutlet { TenantOutletID = Outlet.ID });
                if (favoriteResult != null)
                {
                    Outlet.IsFavorite = false;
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

        private void OnPhone()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;

                // EmptyIfNull treats a null phone number as empty, and the message replaces {0}
                // with the outlet name.
                if (Outlet.ContactPhone.EmptyIfNull().Length <= 0)
                {
                    CoreMessageDialog.Show(Translator.Translate("MSG_OutletNoPhone").Replace("{0}", Outlet.Name), "", "OK");
                    return;
                }

                Functions.PlacePhoneCall(Outlet.ContactPhone);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnEmail()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;

                if (Outlet.ContactEmail.EmptyIfNull().Length <= 0)
                {
                    await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_OutletNoEmail").Replace("{0}", Outlet.Name), "",  "OK");
                    return;
                }
                
                // Passes the outlet address as the single entry of the list, with both string
                // arguments empty.
                await Functions.SendEmail("", "", new List<string> { Outlet.ContactEmail });
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnMap()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;

                // Both coordinates must be present; if either is missing, the no-location message
                // is shown instead of opening the map.
                if(!Outlet.Latitude.HasValue || !Outlet.Longitude.HasValue)
                {
                    await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_OutletNoLocation").Replace("{0}", Outlet.Name), "", "OK");
                    return;
                }
                await Functions.OpenMapAsync(Outlet.Latitude.Value, Outlet.Longitude.Value);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Chooses add or remove from the current IsFavorite. Both are async void, so this returns
        /// before the request finishes, and their own catch blocks handle any failure.
        /// </summary>
        private void OnAddRemoveFavorites()
        {
            try
            {
                if (Outlet.IsFavorite)
                {
                    RemoveFavorites();
                }
                else
                {
                    AddFavorites();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion
    }
}
