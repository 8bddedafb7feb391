/*
 * Backs the shell flyout. It loads shell data and exposes settings, profile and logout commands,
 * each of which closes the flyout before acting. InitializeViewModel takes one of two paths. When
 * App.IsGartevikApp is set, it finds the current consumer's pro records and loads one tenant
 * outlet per record. Otherwise it loads the module list and sets the App module flags. IsBusy is
 * held for the whole load, so the three commands, which check it, do nothing until loading ends.
 * Logout returns the app to the welcome page once the user is no longer logged in.
 */
using System;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Views;
using Xamarin.Forms;
using Gartevik.Shared.Classes;
using System.Collections.ObjectModel;
using Gartevik.Models;
using System.Linq;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class AppShellViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised only after a successful load; it does not fire when an exception occurs.
        /// </summary>
        public event EventHandler OnViewModelInitialized;


        #region PROPERTIES
        bool _flyoutIsPresented;
        public bool FlyoutIsPresented
        {
            get => _flyoutIsPresented;
            set
            {
                _flyoutIsPresented = value;
                OnPropertyChanged(nameof(FlyoutIsPresented));
            }
        }

        /// <summary>
        /// Filled only on the IsGartevikApp path; on the other path it stays an empty collection
        /// after initialization.
        /// </summary>
        ObservableCollection<TenantOutlet> _tenantOutlets;
        public ObservableCollection<TenantOutlet> TenantOutlets
        {
            get { return _tenantOutlets; }
            set
            {
                _tenantOutlets = value;
                OnPropertyChanged(nameof(TenantOutlets));
            }
        }

        bool _isProAccountVisible;
        public bool IsProAccountVisible
        {
            get { return _isProAccountVisible; }
            set
            {
                _isProAccountVisible = value;
                OnPropertyChanged(nameof(IsProAccountVisible));
            }
        }
        #endregion


        #region INITIALIZATION
        public AppShellViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
        #endregion


        #region COMMANDS
        /// <summary>
        /// Each read of these command properties builds a new Command.
        /// </summary>
        public ICommand CommandLogout
        {
            get => new Command(() =>
            {
                Logout();
            });
        }
        public ICommand CommandSettings
        {
            get => new Command(() =>
            {
                Settings();
            });
        }
        public ICommand CommandMyProfile
        {
            get => new Command(() =>
            {
                MyProfile();
            });
        }

        #endregion


        #region COMMAND HANDLING

        private async void Settings()
        {
            if (IsBusy) return;
            try
            {
                this.IsBusy = true;
                this.FlyoutIsPresented = false;

                await this.NavigateToAsync<SettingsViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }


        private async void MyProfile()
        {
            if (IsBusy) return;
            try
            {
                this.IsBusy = true;
                this.FlyoutIsPresented = false;

                await this.NavigateToAsync<MyProfileViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async void Logout()
        {
            if (IsBusy) return;
            try
            {
                this.IsLoading = true;
                this.FlyoutIsPresented = false;

                // Guest users are signed out locally through the settings service. Other users end
                // their session through the session service.
                if (App.SettingsService.IsGuestUser)
                {
                    App.SettingsService.Logout();
                }
                else
                {
                    await ViewModelLocator.Resolve<IConsumerSessionService>().LogoutAsync();
                }

                // Success is judged by IsLoggedIn, not by the call itself. If the user is still
                // logged in afterwards, the shell stays. Otherwise LoginViewModel is cleaned up
                // through ViewModelLocator, and MainPage is replaced with a new navigation stack
                // rooted at WelcomeView, which drops the shell.
                if (!App.SettingsService.IsLoggedIn)
                {
                    ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
                    Application.Current.MainPage = new NavigationPage(new WelcomeView());
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsLoading = false;
            }
        }
        #endregion


        /// <summary>
        /// async void: callers cannot await it and should wait for OnViewModelInitialized. An
        /// exception is handled in the catch and is not rethrown.
        /// </summary>
        public async void InitializeViewModel()
        {
            try
            {
                this.IsBusy = true;
                // Each run starts from a fresh collection, so initializing again does not
                // duplicate outlets.
                this.TenantOutlets = new ObservableCollection<TenantOutlet>();

                if (App.IsGartevikApp)
                {
                    //retrieve only Pro account
                    string filter = string.Format("({0}{1}{2})", nameof(ConsumerPro.ConsumerID), ":equals:", App.SettingsService.ConsumerID);

                    // The filter reads (ConsumerID:equals:<current consumer ID>), which limits the
                    // search to this consumer's pro records.
                    var result = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<ConsumerPro>(filter);
                    // A null result or no records hides the pro account entry.
                    if (result == null || result.Count == 0)
                    {
                        IsProAccountVisible = false;
                    }
                    else
                    {
                        IsProAccountVisible = true;
                        foreach (var item in result)
                        {
                            // Outlets are fetched one at a time, in record order. A record whose
                            // outlet comes back null is skipped, so the outlet count can be lower
                            // than the record count.
                            var Outlet = await ViewModelLocator.Resolve<IGenericService>().GetItemLiveAsync<TenantOutlet>(item.TenantOutletID);
                            if (Outlet != null)
                            {
                                TenantOutlets.Add(Outlet);
                            }
                        }
                    }
                }
                else
                {
                    var result = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync<Module>();
                    // Each flag is true when at least one module with that enum value is present.
                    // A null result leaves all three flags unchanged.
                    if (result != null)
                    {
                        App.IsModuleBooking = result.Any(x => x.ModuleEnum == SystemModule.Booking);
                        App.IsModuleFB = result.Any(x => x.ModuleEnum == SystemModule.FB);
                        App.IsModuleNews = result.Any(x => x.ModuleEnum == SystemModule.News);
                    }
                }

                // Raised on both paths, with null event args.
                OnViewModelInitialized?.Invoke(this, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // IsBusy is cleared on success and failure alike, which lets the flyout commands
                // run again.
                this.IsBusy = false;
            }
        }
    }
}
