using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Gartevik.Core.Base
{
    /// <summary>
    /// Base ViewModel
    /// </summary>
    public class ViewModelBase : ExtendedBindableObject
    {
        #region Properties

        public readonly INavigationService NavigationService;

        private bool _isLoading;
        /// <summary>
        /// Every set also sets IsBusy and shows or hides the loading indicator, even if the value
        /// is unchanged. Setting false hides it twice: here and through IsBusy.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                IsBusy = value;

                if (value)
                {
                    CoreMessageDialog.ShowLoading();
                }
                else
                {
                    CoreMessageDialog.HideLoading();
                }

                OnPropertyChanged(nameof(IsLoading));
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                // Clearing IsBusy alone hides the indicator, but setting it true never shows it.
                if (!value)
                {
                    CoreMessageDialog.HideLoading();
                }
                OnPropertyChanged(nameof(IsBusy));
            }
        }


        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;

                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        //Hardware back button
        private bool _isHardwareBackButtonDisabled;
        /// <summary>
        /// Read by BaseShell and HardwareBackButtonPressedAsync to block back navigation.
        /// </summary>
        public bool IsHardwareBackButtonDisabled
        {
            get => _isHardwareBackButtonDisabled;
            set
            {
                this._isHardwareBackButtonDisabled = value;
                OnPropertyChanged(nameof(IsHardwareBackButtonDisabled));
            }
        }

        /// <summary>
        /// Check if it is Debug by checking if is Emulator
        /// If need to implement debug mode in other scenarios, change to AND for those scenarios.
        /// </summary>
        public bool IsDebug
        {
            get
            {
                // Only an emulator or simulator counts as debug, whatever the build configuration.
                if (DeviceInfo.DeviceType == DeviceType.Virtual)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Default Go Back command
        /// </summary>
        public ICommand CommandGoBack
        {
            get
            {
                // A new Command on each read. The task from GoBackAsync is not awaited, so its
                // failures are not seen here.
                return new Command(() => GoBackAsync());
            }
        }

        #endregion

        #region Constructor

        public ViewModelBase(INavigationService navigationService)
        {
            // Defaults: enabled, and the hardware back button is allowed.
            IsEnabled = true;
            NavigationService = navigationService;
            IsHardwareBackButtonDisabled = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The base throws, so call this only on view models that override it.
        /// </summary>
        public virtual void InitializeServices()
        {
            //Inject Dependency Services
            throw new NotImplementedException("InitializeServices method not implemented");
        }

        /// <summary>
        /// Initialize View from ViewModel
        /// </summary>
        /// <param name="navigationData"></param>
        /// <returns></returns>
        public virtual Task InitializeAsync(object navigationData)
        {
            // An already completed task, so callers can await it when a view model takes no
            // navigation data.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Navigate to screen
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <returns></returns>
        public virtual Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            try
            {
                // The try only catches exceptions thrown while starting the call. A faulted task
                // is returned unlogged; the same holds for the other navigation wrappers.
                return NavigationService.NavigateToAsync<TViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Navigate to screenm, sending parameter to the next screen
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public virtual Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            try
            {
                return NavigationService.NavigateToAsync<TViewModel>(parameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Navigate to screen in Modal
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <returns></returns>
        public virtual Task NavigateToModalAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            try
            {
                return NavigationService.NavigateToModalAsync<TViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Navigate to screen in Modal, sending parameter to the next screen
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public virtual Task NavigateToModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            try
            {
                return NavigationService.NavigateToModalAsync<TViewModel>(parameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Go Back to the previous page with parameter option
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public virtual Task GoBackAsync(object parameter = null, bool isAnimated = true)
        {
            try
            {
                // By default there is no parameter and the transition is animated.
                return NavigationService.GoBackAsync(parameter, isAnimated);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task HardwareBackButtonPressedAsync()
        {
            try
            {
                // When disabled, the press is ignored; the page has already consumed it.
                if (!IsHardwareBackButtonDisabled)
                {
                    await GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Remove Back Navigation
        /// </summary>
        /// <returns></returns>
        public virtual Task RemoveBackStackAsync()
        {
            try
            {
                return NavigationService.RemoveBackStackAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Called by ContentPageBase and PopupPageBase before their base OnAppearing.
        /// </summary>
        public virtual void OnViewAppearing()
        {
            //Loads when view added to screen
        }

        public virtual void OnViewDisappearing()
        {
            //Load when view is removed from screen
        }
        #endregion
    }
}
