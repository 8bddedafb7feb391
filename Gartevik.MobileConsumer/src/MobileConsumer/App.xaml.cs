using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Core.Extensions;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.MobileConsumer.Views;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer
{
    /// <summary>
    /// Main Application Definition
    /// </summary>
    public partial class App : Gartevik.Core.Base.BaseApp
    {
        /// <summary>
        /// If the version of Gartevik is Gartevik include entire list of options. If not, exclude the free-restricted ones
        /// </summary>
        public static bool IsGartevikApp = true;


        /// <summary>
        /// Is used in different points of the App to define most of menu options
        /// IsModuleBooking = module is available
        /// </summary>
        public static bool IsModuleBooking = true;

        /// <summary>
        /// Is used in different points of the App to define most of menu options
        /// IsModuleFB = module is not available
        /// </summary>
        public static bool IsModuleFB = false;

        /// <summary>
        /// Is used in different points of the App to define most of menu options
        /// IsModuleNews = module is not available
        /// </summary>
        public static bool IsModuleNews = false;

        /// <summary>
        /// Runtime Initialization of application. Entire routing flow and data loading to views
        /// </summary>
        public override async Task InitNavigation()
        {
            try
            {
                // Navigation must be initialized first so that MainPage and its BindingContext
                // exist before a notification page is pushed over it.
                await ViewModelLocator.Resolve<INavigationService>().InitializeAsync();

                if (SettingsService.IsLoggedIn && _mobileNotification != null)
                {
                    if (Device.RuntimePlatform == Device.Android) // Android notification is delayed 1s.
                        await Task.Delay(1000);

                    // If the main page has no ViewModelBase binding context, nothing is opened,
                    // but the notification is still cleared below.
                    var currentViewModel = Application.Current.MainPage.BindingContext as ViewModelBase;
                    if (currentViewModel != null)
                    {
                        // Booking and CMS notifications open their item; every other type is
                        // treated as an alert and opens the alert detail by the notification GUID.
                        switch (_mobileNotification.SystemTransactionTypeID)
                        {
                            case (int)SystemTransactionTypeEnum.Booking:
                                // Without an item GUID there is no booking to load, so the cast
                                // below would fail; the notification is skipped.
                                if (_mobileNotification.ItemGUID == null) break;

                                try
                                {
                                    CoreMessageDialog.ShowLoading();
                                    var record = await ViewModelLocator.Resolve<IBookingService>().GetRecord((Guid)_mobileNotification.ItemGUID);
                                    if (record != null)
                                    {
                                        var parameter = new BookingDetailViewModelParameter { Booking = record, IsPro = SettingsService.IsPro };
                                        await currentViewModel.NavigateToAsync<BookingDetailViewModel>(parameter);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Errors are handled here so a failed booking load does not
                                    // reach the outer handler; the notification is still cleared.
                                    ExceptionHandler.HandleException(ex);
                                }
                                finally
                                {
                                    // Runs on success, on a null record and on failure, so the
                                    // loading indicator is never left on screen.
                                    CoreMessageDialog.HideLoading();
                                }
                                break;

                            case (int)SystemTransactionTypeEnum.CMS:
                                try
                                {
                                    CoreMessageDialog.ShowLoading();
                                    // A missing ItemID is passed as 0 rather than skipping; if
                                    // that returns null, no page is opened.
                                    var post = await ViewModelLocator.Resolve<IGenericService>().GetItemLiveAsync<Article>(_mobileNotification.ItemID ?? 0);

                                    if (post != null)
                                    {
                                        await currentViewModel.NavigateToAsync<ArticleDetailViewModel>(post);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHandler.HandleException(ex);
                                }
                                finally
                                {
                                    CoreMessageDialog.HideLoading();
                                }
                                break;


                            default:
                                await currentViewModel.NavigateToAsync<Gartevik.MobileConsumer.ViewModels.AlertDetailViewModel>(_mobileNotification.GUID);
                                break;
                        }
                    }
                    // Cleared whether or not navigation happened or the view model was missing, so
                    // the same notification is not handled again on a later start-up.
                    _mobileNotification = null;
                    currentViewModel = null;

                }
            }
            catch (Exception ex)
            {
                // Catches failures from navigation set-up and from the alert branch, which has no
                // handler of its own.
                ExceptionHandler.HandleException(ex);
            }
        }

    }
}
