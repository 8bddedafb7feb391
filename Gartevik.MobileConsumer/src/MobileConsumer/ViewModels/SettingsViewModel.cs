/*
 * Backs a settings screen: when the view appears it shows the stored name and fetches a licence
 * record, and it offers commands to sign out and to open the licence's terms and privacy URLs in
 * the browser. Licence feeds the two Has flags, so its setter re-raises them for bindings, and the
 * open commands check those flags before using a URL. A command started while another holds IsBusy
 * returns at once.
 */
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Views;
using Gartevik.Shared.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public string ApplicationVersion => Functions.GetApplicationVersion();

        Licence _licence;
        public Licence Licence
        {
            get => _licence;
            set
            {
                _licence = value;
                OnPropertyChanged(nameof(Licence));
                // HasPrivacyPolicy and HasTermsAndConditions derive from Licence and have no
                // setters, so they are announced here for bindings to re-read.
                OnPropertyChanged(nameof(HasPrivacyPolicy));
                OnPropertyChanged(nameof(HasTermsAndConditions));
            }
        }
        /// <summary>
        /// With Licence null, the lifted comparison null &gt; 0 is false, so no licence means no
        /// link; a URL of length zero also counts as absent.
        /// </summary>
        public bool HasPrivacyPolicy => Licence?.UrlPrivacyPolicy.EmptyIfNull().Length > 0;
        public bool HasTermsAndConditions => Licence?.UrlTermsAndConditions.EmptyIfNull().Length > 0;

        /// <summary>
        /// Occurs when signing out/logout
        /// </summary>
        public ICommand CommandSignOut => new Command(() => SignOut());
        /// <summary>
        /// Occurs when opening the terms and conditions url
        /// </summary>
        public ICommand CommandTermsAndConditions => new Command(() => TermsAndConditions());
        /// <summary>
        /// Occurs when opening the privacy policy url
        /// </summary>
        public ICommand CommandPrivacyPolicy => new Command(() => PrivacyPolicy());

        public SettingsViewModel(INavigationService navigationService) : base(navigationService) { }

        /// <summary>
        /// The licence lookup's failures go to ExceptionHandler, and finally clears IsLoading
        /// whether or not the fetch succeeded.
        /// </summary>
        public async override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();

                IsLoading = true;

                // Name is set before the await, so it is shown even if the licence fetch throws.
                Name = App.SettingsService.Name;
                Licence = await ViewModelLocator.Resolve<ILicenceService>().GetRecord();
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        void SignOut()
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;
                App.SettingsService.Logout();
                // Replacing MainPage with a new NavigationPage rooted at WelcomeView discards the
                // current navigation stack rather than pushing onto it.
                Application.Current.MainPage = new NavigationPage(new WelcomeView());
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void TermsAndConditions()
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                // HasTermsAndConditions is false when Licence is null, so Licence is non-null
                // whenever the URL is opened; IsBusy stays true across the await, so repeated taps
                // return early.
                if (HasTermsAndConditions) { await Browser.OpenAsync(Licence.UrlTermsAndConditions); }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
        async void PrivacyPolicy()
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                if (HasPrivacyPolicy) { await Browser.OpenAsync(Licence.UrlPrivacyPolicy); }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
