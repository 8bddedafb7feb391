/*
 * Keeps the shell's menu state: it loads the tenant outlets linked to the signed-in consumer and
 * tracks which one is selected, and it handles logout. The constructor starts InitializeViewModel
 * without awaiting it, so loading runs in the background after construction. InitializeViewModel
 * clears the selection and list before LoadProAccount fills them. LoadProAccount sets IsBusy while
 * it works, and Logout returns early while IsBusy is true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models.Base;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Views;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class AppShellBackendViewModel : ViewModelBase
    {
        #region Variables
        private bool _flyoutIsPresented;
        private ObservableCollection<TenantOutlet> _tenantOutlets;
        private TenantOutlet _currentTenantOutlet;
        #endregion

        #region Properties
        public bool FlyoutIsPresented { get { return _flyoutIsPresented; } set { _flyoutIsPresented = value; OnPropertyChanged(nameof(FlyoutIsPresented)); } }
        public ObservableCollection<TenantOutlet> TenantOutlets { get { return _tenantOutlets; } set { _tenantOutlets = value; OnPropertyChanged(nameof(TenantOutlets)); } }
        public TenantOutlet CurrentTenantOutlet { get { return _currentTenantOutlet; } set { _currentTenantOutlet = value; OnPropertyChanged(nameof(CurrentTenantOutlet)); } }
        #endregion

        #region Commands
        public ICommand CommandLogout => new Command(() => Logout());
        #endregion

        /// <summary>
        /// Exceptions raised after InitializeViewModel's first await land in that method's own
        /// handler, not in this catch.
        /// </summary>
        public AppShellBackendViewModel(INavigationService navigationService) : base(navigationService)
        {
            try
            {
                InitializeViewModel();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        private async void InitializeViewModel()
        {
            try
            {
                // The selection is cleared first, so LoadProAccount's selection pass below picks
                // the first outlet it loads.
                CurrentTenantOutlet = null;
                TenantOutlets = new ObservableCollection<TenantOutlet>();

                await LoadProAccount();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally { IsLoading = false; }
        }

        /// <summary>
        /// A guest session is ended locally; any other session is ended through the consumer
        /// session service.
        /// </summary>
        private async void Logout()
        {
            if (IsBusy)
                return;

            try
            {
                IsLoading = true;
                FlyoutIsPresented = false;

                if (App.SettingsService.IsGuestUser)
                    App.SettingsService.Logout();
                else
                   await ViewModelLocator.Resolve<IConsumerSessionService>().LogoutAsync();

                // The UI is only replaced when the settings confirm the logout. The root page
                // becomes a fresh NavigationPage over WelcomeView, which discards the shell's
                // navigation stack.
                if (!App.SettingsService.IsLoggedIn)
                {
                    ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
                    Application.Current.MainPage = new NavigationPage(new WelcomeView());
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally { IsLoading = false; }
        }

        /// <summary>
        /// Builds the outlet list in three stages: the consumer's ConsumerPro links, then each
        /// linked TenantOutlet, then that outlet's booking items. For example, consumer 42 gives
        /// the query "(ConsumerID:equals:42)".
        /// </summary>
        private async Task LoadProAccount()
        {
            try
            {
                IsBusy = true;
                // The list is replaced rather than cleared. If no links are found, the early
                // return below leaves it empty and leaves CurrentTenantOutlet as it was.
                TenantOutlets = new ObservableCollection<TenantOutlet>();

                string query = $"({nameof(ConsumerPro.ConsumerID)}:equals:{App.SettingsService.ConsumerID})";
                var consumerPros = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<ConsumerPro>(query);

                if (consumerPros == null || consumerPros.Count == 0)
                    return;

                foreach (var consumerPro in consumerPros)
                {
                    var entry = await ViewModelLocator.Resolve<IGenericService>().GetItemLiveAsync<TenantOutlet>(consumerPro.TenantOutletID);

                    // Links whose outlet comes back null are skipped.
                    if (entry != null)
                    {
                        query = $"({nameof(BookingItem.TenantOutletID)}:equals:{entry.ID})";
                        var bookingItems = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<BookingItem>(query);
                        entry.BookingItems = bookingItems;
                        TenantOutlets.Add(entry);
                    }
                }

                // A previous selection is kept, as the same object, only while its ID is still in
                // the reloaded list. Otherwise the first outlet becomes the selection, if there is
                // one.
                if (CurrentTenantOutlet != null)
                {
                    var currentTenantOutlet = TenantOutlets.Where(x => x.ID == CurrentTenantOutlet.ID).FirstOrDefault();
                    if (currentTenantOutlet == null)
                        CurrentTenantOutlet = null;
                }

                if (CurrentTenantOutlet == null && TenantOutlets.Count > 0)
                    CurrentTenantOutlet = TenantOutlets.FirstOrDefault();
            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); throw ex; }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
