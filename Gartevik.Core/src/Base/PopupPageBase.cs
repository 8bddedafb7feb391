/*
 * Base popup page that ties the popup's lifecycle to its view model: appearing and disappearing
 * are passed to the ViewModelBase in BindingContext, and a background tap goes to the view model's
 * back handling when one is present. Errors in the constructor are handed to
 * ExceptionHandler.HandleException, while errors in the overrides are logged and rethrown.
 */
using System;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.Core.Base
{
    public class PopupPageBase : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Properties

        /// <summary>
        /// Null when BindingContext is unset or not a ViewModelBase, which is why each override
        /// checks it first.
        /// </summary>
        public ViewModelBase ViewModelBase
        {
            get => BindingContext as ViewModelBase;
        }

        #endregion

        #region Constructure

        public PopupPageBase()
        {
            try
            {
                CloseWhenBackgroundIsClicked = true;

                //Hide Navigation bar and tab bar from shell.
                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Background clicked event
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackgroundClicked()
        {
            try
            {

                if (ViewModelBase != null)
                {
                    // Not awaited; returning false keeps the popup open, so closing is left to the
                    // view model's back handling, which skips GoBackAsync while
                    // IsHardwareBackButtonDisabled is set.
                    ViewModelBase.HardwareBackButtonPressedAsync();
                    return false;
                }
                else
                {
                    return base.OnBackgroundClicked();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// OnViewAppearing from ViewModel
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                if (ViewModelBase != null)
                {
                    // The view model hook runs before base.OnAppearing, and OnViewDisappearing
                    // likewise runs before base.OnDisappearing.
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
