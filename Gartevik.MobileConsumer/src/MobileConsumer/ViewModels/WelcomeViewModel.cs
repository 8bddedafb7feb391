/*
 * Welcome screen view model. It exposes the app version and the app flag for display, plus
 * commands that navigate to sign-up, login or membership. The sign-up and login commands share the
 * IsBusy flag, so a second tap during navigation is ignored; finally clears it afterwards.
 * BecomeMember checks connectivity, sets IsLoading and fetches the licence. It then opens either
 * the in-app member request page or the licence's sign-up web page.
 */
using System;
using System.Windows.Input;
using Newtonsoft.Json;
using Gartevik.Core.Base;
using Gartevik.Core.Services;
using Xamarin.Forms;
using Gartevik.MobileConsumer.Services;
using Xamarin.Essentials;
using Gartevik.Core.Helpers;
using Gartevik.Models;
using Gartevik.Shared.Models;
using Gartevik.Core.Exceptions;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class WelcomeViewModel : ViewModelBase
    {
        public string AppVersion
        {
            get
            {
                return Functions.GetApplicationVersion();
            }
        }

        private void ContinueWithFacebook()
        {
        }

        private void ContinueWithGoogle()
        {
        }

        private async void SignUp()
        {
            // The guard return sits outside the try, so it does not clear the flag set by the
            // navigation already running.
            if (IsBusy)
                return;

            try
            {

                IsBusy = true;
                await NavigateToAsync<SignUpViewModel>();
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            finally
            {
                IsBusy = false;
            }
        }
        private async void BecomeMember()
        {
            // Passes true to IsInternetAvailable, unlike the notification helpers. When busy or
            // offline it returns before IsLoading is set.
            if (IsBusy || !Functions.IsInternetAvailable(true))
                return;

            try
            {
                IsLoading = true;
                var licence = await ViewModelLocator.Resolve<ILicenceService>().GetRecord();
                // A null licence returns quietly; finally still clears IsLoading.
                if (licence == null)
                    return;

                // With mobile sign-up enabled, the in-app request page opens. Otherwise the web
                // sign-up URL opens in the browser, and with no URL nothing happens.
                if (licence.IsMobileSignUpEnabled)
                {
                    await NavigateToAsync<MemberRequestViewModel>();
                    return;
                }
                else
                {
                    if (!string.IsNullOrEmpty(licence.SignUpWebUrl))
                    {
                        await Browser.OpenAsync(licence.SignUpWebUrl);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async void Login()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                await NavigateToAsync<LoginViewModel>();
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region Command

        /// <summary>
        /// Each getter builds a new Command on every read. Each command calls an async void method,
        /// so errors are caught inside those methods rather than by the caller.
        /// </summary>
        public ICommand CommandSignUp => new Command(() => SignUp());
        public ICommand CommandGoogle => new Command(() => ContinueWithGoogle());
        public ICommand CommandFacebook => new Command(() => ContinueWithFacebook());
        public ICommand CommandLogin => new Command(() => Login());
        public ICommand CommandBecomeMember => new Command(() => BecomeMember());

        #endregion

        #region Constructor

        public WelcomeViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// Reads App's static flag on every get. No change notification is raised, so bindings see
        /// only the value at binding time.
        /// </summary>
        public bool IsGartevikApp
        {
            get { return App.IsGartevikApp; }
        }
        #endregion
    }
}
