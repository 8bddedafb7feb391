/*
 * Maps a view-model type to its page type by naming convention, builds the page, and shows it on
 * whichever host Application.Current.MainPage is at the moment: the AppShellView shell, a
 * NavigationPage, or the Rg.Plugins.Popup layer. Pages shown through the PopupPageBase overload of
 * ShowPopupAsync are also recorded in PopupStack. CurrentPageViewModel and PreviousPageViewModel
 * look at that list first, then the modal stack, then the navigation stack. InternalGoBackAsync
 * pops layers in the same order and calls ViewModelLocator.Cleanup with the view-model type of the
 * page that is leaving. The methods log failures through ExceptionHandler and rethrow them, while
 * the two view-model properties turn any failure into null.
 */
using System;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.Controls;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;

namespace Gartevik.MobileConsumer.Services
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Returns the view model of the page just beneath the visible one. With one tracked popup,
        /// that is the top of the shell's navigation stack. With two or more, it is the
        /// second-to-last popup. Without popups, the modal stack is checked first and then the
        /// navigation stack.
        /// </summary>
        public ViewModelBase PreviousPageViewModel
        {
            get
            {
                try
                {
                    Page _page = null;
                    if (PopupStack.Count > 0)
                    {
                        if (PopupStack.Count >= 2)
                        {
                            _page = PopupStack[PopupStack.Count - 2];
                        }
                        else
                        {
                            // A single popup sits directly over the shell, so the page below it is
                            // the shell's topmost pushed page.
                            _page = GetShell().Navigation.NavigationStack.LastOrDefault();
                        }
                    }
                    else
                    {
                        var mainPage = GetShell();
                        // Example: with three modal pages the result is ModalStack[1]. With
                        // exactly one modal page, the page below it is the top of the ordinary
                        // navigation stack.
                        if (mainPage.Navigation.ModalStack.Count >= 2)
                        {
                            _page = mainPage.Navigation.ModalStack[mainPage.Navigation.ModalStack.Count - 2];
                        }
                        else if (mainPage.Navigation.ModalStack.Count == 1)
                        {
                            _page = mainPage.Navigation.NavigationStack.LastOrDefault();
                        }
                        else
                        {
                            // With two entries on the shell stack, the page beneath is not read
                            // from index 0. It is read from the shell's selected item, section and
                            // content, and the Content must itself be a Page or the result is
                            // null.
                            if (mainPage.Navigation.NavigationStack.Count == 2)
                            {
                                _page = mainPage.CurrentItem.CurrentItem.CurrentItem.Content as Page;
                            }
                            else
                            {
                                // Example: a stack of four gives index 2. A stack of one or zero
                                // gives a negative index, and the exception that follows is caught
                                // below.
                                _page = mainPage.Navigation.NavigationStack[mainPage.Navigation.NavigationStack.Count - 2];
                            }
                        }
                    }
                    // Yields null both when no page was found and when the page's BindingContext
                    // is not a ViewModelBase.
                    return _page != null ? _page.BindingContext as ViewModelBase : null;
                }
                catch (Exception)
                {
                    // A null shell from GetShell, or a stack too short for the index used, ends up
                    // here as null rather than an exception.
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the view model of the visible page in the order top tracked popup, top modal
        /// page, then the navigation stack. Unlike PreviousPageViewModel, it reads
        /// Application.Current.MainPage directly instead of going through GetShell.
        /// </summary>
        public ViewModelBase CurrentPageViewModel
        {
            get
            {
                try
                {
                    ViewModelBase result = null;
                    if (PopupStack.Count > 0)
                    {
                        var page = PopupStack.LastOrDefault();
                        var viewmodel = page.BindingContext as ViewModelBase;
                        result = viewmodel;
                    }
                    else
                    {
                        var mainPage = Application.Current.MainPage;
                        if (mainPage != null)
                        {
                            if (mainPage.Navigation.ModalStack.Count > 0)
                            {
                                result = mainPage.Navigation.ModalStack.LastOrDefault().BindingContext as ViewModelBase;
                            }
                            else if (mainPage.Navigation.NavigationStack.Count == 1)
                            {
                                var shellPage = mainPage as BaseShell;
                                if (shellPage != null)
                                {
                                    // PresentedPage of the current shell section is the page the
                                    // section is showing, including its root content. A plain
                                    // NavigationStack lookup would not yield that page here.
                                    result = ((IShellSectionController)shellPage.CurrentItem.CurrentItem).PresentedPage.BindingContext as ViewModelBase;
                                }
                                else
                                {
                                    var navigationPage = mainPage as NavigationPage;
                                    if (navigationPage != null)
                                    {
                                        // If MainPage is neither a BaseShell nor a NavigationPage,
                                        // result stays null.
                                        result = navigationPage.CurrentPage.BindingContext as ViewModelBase;
                                    }
                                }
                            }
                            else
                            {
                                // An empty navigation stack makes LastOrDefault return null, and
                                // the null dereference is caught and reported as null.
                                result = mainPage.Navigation.NavigationStack.LastOrDefault().BindingContext as ViewModelBase;
                            }
                        }
                    }
                    return result;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only ShowPopupAsync(PopupPageBase, object) adds to this list and only ClosePopupAsync
        /// removes from it. Pages pushed by the other ShowPopupAsync overloads go on the modal
        /// stack instead. Because going back and both view-model properties decide by this list's
        /// count, it has to match what is actually on screen.
        /// </summary>
        public List<PopupPage> PopupStack { get; set; } = new List<PopupPage>();

        #region Public Methods
        /// <summary>
        /// Picks the root page from the login state: logged-out users get a WelcomeView inside a
        /// NavigationPage, and logged-in users get the shell. The work is synchronous, so the
        /// returned task has already completed.
        /// </summary>
        public Task InitializeAsync()
        {
            try
            {
                if (!App.SettingsService.IsLoggedIn)
                {
                    Application.Current.MainPage = new NavigationPage(new WelcomeView());
                }
                else
                {
                    var shell = new AppShellView();
                    Application.Current.MainPage = shell;
                }
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task GoBackAsync(object parameter = null, bool isAnimated = true)
        {
            try
            {
                await InternalGoBackAsync(parameter, isAnimated);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            try
            {
                // Errors raised while navigating are logged inside InternalNavigateToAsync and
                // come back through the returned task.
                return InternalNavigateToAsync(typeof(TViewModel), null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            try
            {
                return InternalNavigateToAsync(typeof(TViewModel), parameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task NavigateToModalAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            try
            {
                // Requests a modal push, which InternalNavigateToAsync turns into a normal push on
                // iOS.
                return InternalNavigateToAsync(typeof(TViewModel), null, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task NavigateToModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            try
            {
                return InternalNavigateToAsync(typeof(TViewModel), parameter, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Removes the page directly beneath the top of the navigation stack and does not call
        /// ViewModelLocator.Cleanup. With fewer than two pages the index is negative, and the
        /// resulting exception is logged and rethrown.
        /// </summary>
        public Task RemoveLastFromBackStackAsync()
        {
            try
            {
                var mainPage = Application.Current.MainPage;
                if (mainPage != null)
                {
                    mainPage.Navigation.RemovePage(mainPage.Navigation.NavigationStack[mainPage.Navigation.NavigationStack.Count - 2]);
                }
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Empties the modal stack and then the navigation stack, keeping the topmost page of each.
        /// Each removed page's view-model type is passed to ViewModelLocator.Cleanup before the
        /// page is removed.
        /// </summary>
        public Task RemoveBackStackAsync()
        {
            try
            {

                var mainPage = Application.Current.MainPage;
                if (mainPage != null)
                {
                    if (mainPage.Navigation.ModalStack.Count > 0)
                    {
                        // Skips the last index to keep the topmost page. The loop runs from the
                        // top down, so a removal does not shift the pages still to be visited.
                        for (int i = mainPage.Navigation.ModalStack.Count - 2; i >= 0; i--)
                        {
                            var page = mainPage.Navigation.ModalStack[i];
                            if (page != null)
                            {
                                var viewModel = page.BindingContext as ViewModelBase;
                                if (viewModel != null)
                                {
                                    // Cleanup is keyed by view-model type, so any other live page
                                    // bound to a view model of the same type is affected as well.
                                    ViewModelLocator.Cleanup(viewModel.GetType());
                                }
                                mainPage.Navigation.RemovePage(page);

                            }
                        }

                    }
                    // The navigation stack gets the same treatment: the loop goes from the top
                    // down and starts below the last index, so the visible page stays. Example:
                    // with four pages, indexes 2, 1 and 0 are removed.
                    for (int i = mainPage.Navigation.NavigationStack.Count - 2; i >= 0; i--)
                    {
                        var page = mainPage.Navigation.NavigationStack[i];
                        if (page != null)
                        {
                            var viewModel = page.BindingContext as ViewModelBase;
                            if (viewModel != null)
                            {
                                ViewModelLocator.Cleanup(viewModel.GetType());
                            }
                            mainPage.Navigation.RemovePage(page);
                        }
                    }
                }
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async Task InternalNavigateToAsync(Type viewModelType, object parameter, bool isModal = false)
        {
            try
            {
                // On iOS every navigation is an ordinary push, whatever the caller requested.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    isModal = false;
                }
                
                Page page = CreatePage(viewModelType, parameter);
                // Popup pages go to the popup layer, which also initializes their view model.
                // Because of that they skip the InitializeAsync call at the end of this branch.
                if (page is PopupPageBase)
                {
                    await ShowPopupAsync((PopupPageBase)page, parameter);
                }
                else
                {
                    // The shell is tried first. If it is not the host, a NavigationPage root is
                    // tried, and after that the page is handled on its own.
                    var appShellView = Application.Current.MainPage as AppShellView;
                    if (appShellView != null)
                    {
                        if (!isModal)
                        {
                            await appShellView.Navigation.PushAsync(page);
                        }
                        else
                        {
                            await appShellView.Navigation.PushModalAsync(page);
                        }
                    }
                    else
                    {
                        var navigationPage = Application.Current.MainPage as NavigationPage;
                        if (navigationPage != null)
                        {
                            if (!isModal)
                            {
                                await navigationPage.Navigation.PushAsync(page);
                            }
                            else
                            {
                                await navigationPage.Navigation.PushModalAsync(page);
                            }
                        }
                        else
                        {
                            // With no navigation host, a LoginView becomes the root of a fresh
                            // NavigationPage. This replaces whatever MainPage held before.
                            if (page is LoginView)
                            {
                                // We need to remove the previous LoginPage
                                Application.Current.MainPage = new NavigationPage(page);
                            }
                            else
                            {
                                var contentPage = page as ContentPageBase;
                                if (contentPage != null)
                                {
                                    if (!isModal)
                                    {
                                        await contentPage.Navigation.PushAsync(page);
                                    }
                                    else
                                    {
                                        await contentPage.Navigation.PushModalAsync(page);
                                    }
                                }
                            }

                        }
                    }
                    // The view model is initialized only after the page is on screen, and the
                    // caller's parameter is passed through. The page's BindingContext must be a
                    // ViewModelBase for this call to succeed.
                    await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.LogException(Ex);
                throw Ex;
            }
        }

        /// <summary>
        /// Closes the topmost layer: a tracked popup first, otherwise a modal page, otherwise the
        /// top of the navigation stack. It then optionally re-initializes the page that becomes
        /// visible.
        /// </summary>
        private async Task InternalGoBackAsync(object parameter = null, bool isAnimated = true)
        {
            try
            {
                if (PopupStack.Count > 0)
                {
                    await ClosePopupAsync();
                }
                else
                {

                    if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                    {
                        // Cleanup runs before the pop because at this point CurrentPageViewModel
                        // still resolves to the page that is leaving.
                        if (CurrentPageViewModel != null)
                        {
                            ViewModelLocator.Cleanup(CurrentPageViewModel.GetType());
                        }
                        await Application.Current.MainPage.Navigation.PopModalAsync(isAnimated);
                    }
                    else
                    {
                        if (CurrentPageViewModel != null)
                        {
                            ViewModelLocator.Cleanup(CurrentPageViewModel.GetType());
                        }
                        await Application.Current.MainPage.Navigation.PopAsync(isAnimated);
                    }
                }

                // After the page is removed, then we want to awaken the viewmodel to do a data refresh 
                if (parameter != null)
                {
                    // After the pop, CurrentPageViewModel resolves to the page now shown. A null
                    // parameter skips re-initialization entirely, and a null view model is turned
                    // into a completed task.
                    await (CurrentPageViewModel?.InitializeAsync(parameter) ?? Task.CompletedTask);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Derives the page type by deleting every "Model" in the view model's full name and
        /// looking the result up in the view model's assembly. Example:
        /// Gartevik.MobileConsumer.ViewModels.LoginViewModel becomes
        /// Gartevik.MobileConsumer.Views.LoginView. Any other "Model" in the namespace would be
        /// removed too, and an unmatched name gives null.
        /// </summary>
        private Type GetPageTypeForViewModel(Type viewModelType)
        {
            try
            {
                var viewName = viewModelType.FullName.Replace("Model", string.Empty);
                var viewModelAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
                var pageType = Type.GetType($"{viewName}, {viewModelAssemblyName}");
                return pageType;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private Page CreatePage(Type viewModelType, object parameter)
        {
            try
            {
                Type pageType = GetPageTypeForViewModel(viewModelType);
                if (pageType == null)
                {
                    // A view model without a matching page type stops navigation here with an
                    // exception naming that view-model type.
                    throw new Exception($"Cannot locate page type for {viewModelType}");
                }

                // Activator needs a public parameterless constructor on the page type. A type that
                // is not a Page yields null.
                Page page = Activator.CreateInstance(pageType) as Page;
                return page;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task ShowPopupAsync(View content, bool isCloseVisible = true, bool isFullScreen = true, Color? backgroundColor = null)
        {
            try
            {

                // Wraps an arbitrary view in a CustomPopupPage and passes this service to it. The
                // page is pushed as a modal, not added to PopupStack, so going back removes it
                // through the modal branch.
                var page = new CustomPopupPage(content, this, isFullScreen, isCloseVisible, backgroundColor);
                await Application.Current.MainPage.Navigation.PushModalAsync(page);
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task ShowPopupAsync(Page popupPage)
        {
            try
            {
                // Pushed onto the modal stack and not tracked in PopupStack.
                await Application.Current.MainPage.Navigation.PushModalAsync(popupPage);
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task ShowPopupAsync(PopupPageBase popupPageBase, object parameter = null)
        {
            try
            {
                // The popup is shown first and its view model initialized second. It is recorded
                // in PopupStack only after both steps complete, so a failure in InitializeAsync
                // leaves it on screen but untracked.
                await Application.Current.MainPage.Navigation.PushPopupAsync(popupPageBase);
                await (popupPageBase.BindingContext as ViewModelBase).InitializeAsync(parameter);
                PopupStack.Add(popupPageBase);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task ClosePopupAsync()
        {
            try
            {
                // Cleanup must run before the list is changed: while PopupStack is non-empty,
                // CurrentPageViewModel is the top tracked popup's view model. If that view model
                // is null, the call throws, and the error is logged and rethrown.
                ViewModelLocator.Cleanup(CurrentPageViewModel.GetType());
                var page = PopupStack.LastOrDefault();
                // The last tracked entry is removed, and then the popup library pops its own
                // topmost popup.
                PopupStack.Remove(page);
                await Application.Current.MainPage.Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Matches the route first against the shell's top-level items and selects the match.
        /// Failing that, it matches against the sections of the current item. A route that matches
        /// neither, or a missing shell, changes nothing.
        /// </summary>
        public void SetCurrentShellItem(string route)
        {
            try
            {
                var shell = GetShell();
                if (shell != null)
                {
                    ShellItem shellItem = shell.Items.Where(x => x.Route == route).FirstOrDefault();
                    if (shellItem != null)
                    {
                        shell.CurrentItem = shellItem;
                    }
                    else if (shell.CurrentItem != null)
                    {
                        ShellSection shellSection = shell.CurrentItem.Items.Where(x => x.Route == route).FirstOrDefault();
                        if (shellSection != null)
                        {
                            shell.CurrentItem.CurrentItem = shellSection;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Finds the AppShellView whether it is MainPage itself or the current page of a
        /// NavigationPage MainPage. It returns null otherwise, for example while the WelcomeView
        /// flow is the root.
        /// </summary>
        public BaseShell GetShell()
        {
            try
            {
                var shell = Application.Current.MainPage as AppShellView;
                if (shell != null)
                {
                    return shell;
                }
                var navigationPage = Application.Current.MainPage as NavigationPage;
                if (navigationPage != null)
                {
                    var shellInNavigationPage = navigationPage.CurrentPage as AppShellView;
                    if (shellInNavigationPage != null)
                    {
                        return shellInNavigationPage;
                    }
                }

                return null;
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
