using System;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Resources;
using Gartevik.Core.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace Gartevik.Core.Base
{
    /// <summary>
    /// New Content Page with properties set as default
    /// </summary>
    public class ContentPageBase : ContentPage
    {
        #region Properties

        /// <summary>
        /// Null when BindingContext is not a ViewModelBase, so every caller checks for null.
        /// </summary>
        public ViewModelBase ViewModelBase
        {
            get => BindingContext as ViewModelBase;
        }

        /// <summary>
        /// Shows if child was added
        /// </summary>
        public bool ChildAdded { get; set; }

        /// <summary>
        /// Shows if the quit if confirmed, logic to press hardware backbutton
        /// </summary>
        public bool ConfirmedQuit { get; set; }

        #endregion

        #region Constructor

        public ContentPageBase()
        {
            // If the "Primary" resource is missing or not a Color, the exception skips the
            // remaining steps, including the safe-area setting.
            try
            {
                //Hide navigation bar by default
                NavigationPage.SetHasNavigationBar(this, false);

                //Set Status Bar Color
                Color appColor = (Color)Application.Current.Resources["Primary"];
                string appColorString = appColor.ToHex();
                // The colour is passed as a hex string from ToHex, to the single global
                // implementation.
                DependencyService.Get<IStatusBarStyleManager>(DependencyFetchTarget.GlobalInstance).SetColoredStatusBar(appColorString);

                //Use Safe Area over the page
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Methods

        protected override void OnChildAdded(Element child)
        {
            try
            {
                base.OnChildAdded(child);

                // Runs once per page, on the first child added; later children leave the margin
                // alone.
                if (!ChildAdded)
                {
                    //Only change margin for first child that is added
                    ChildAdded = true;

                    var version = DeviceInfo.Version;
                    var platform = DeviceInfo.Platform;

                    var content = Content;
                    // Only on iOS, and only when Content is already set at that point.
                    if (content != null && platform == DevicePlatform.iOS)
                    {
                        // A negative top margin pulls the content up: 6 units from iOS 16,
                        // otherwise 1.
                        if (version.Major >= 16)
                        {
                            content.Margin = new Thickness(0, -6, 0, 0);
                        }
                        else
                        {
                            content.Margin = new Thickness(0, -1, 0, 0);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Hardware Pressed event
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // Once ConfirmedQuit is set, presses go straight to the default handling.
                if (!ConfirmedQuit)
                {
                    //Check if Page is the root page and ModalStack is empty
                    if (this.Navigation.NavigationStack.Count == 1 && this.Navigation.ModalStack.Count == 0)
                    {
                        // On the root page with no modals, the first press shows the message and
                        // is consumed. After the dialog closes, ConfirmedQuit lets the next press
                        // through.
                        this.ConfirmQuit();
                        return true;
                    }
                    else if (this.ViewModelBase != null)
                    {
                        // Not awaited. The press is consumed and the view model decides whether to
                        // go back.
                        this.ViewModelBase.HardwareBackButtonPressedAsync();
                        return true;
                    }
                }
                return base.OnBackButtonPressed();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                // On error the press is consumed, so the page stays.
                return true;
            }
        }

        /// <summary>
        /// Method that shows message and quit app when click hardware button.
        /// </summary>
        public virtual async void ConfirmQuit()
        {
            // ConfirmedQuit is set only after the dialog is dismissed.
            try
            {
                //Show Message
                await CoreMessageDialog.ShowAsync(AppResources.MSG_BackAgainToExit, AppResources.MSG_BackAgainToExit_Title, "OK");
                //Quit the application
                this.ConfirmedQuit = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// OnViewAppearing from ViewModel
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                // The view model is notified before the base OnAppearing.
                if (ViewModelBase != null)
                {
                    ViewModelBase.OnViewAppearing();
                }
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// OnViewDisappearing from ViewModel
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {

                if (ViewModelBase != null)
                {
                    ViewModelBase.OnViewDisappearing();
                }
                base.OnDisappearing();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        #endregion


    }
}
