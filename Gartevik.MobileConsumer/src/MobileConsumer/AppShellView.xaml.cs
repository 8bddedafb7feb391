/*
 * Builds and maintains the app's navigation shell. The constructor compiles the XAML, sets the
 * flyout item template and status bar color, resolves the shell view model, subscribes to its
 * initialization event and then starts that initialization. When the event fires, the handler
 * discards the XAML-declared items and rebuilds them in a fixed order: a home entry, one entry per
 * tenant outlet for pro users, then the settings, profile and sign-out items. OnNavigated uses
 * LastItemGUID to tell a new shell item from a repeat, and only for a new pro outlet item does it
 * store the outlet ID and reinitialize the backend home view model.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.MobileConsumer.Views;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Core.Services;
using Gartevik.Models;

namespace Gartevik.MobileConsumer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShellView : BaseShell
    {
        /// <summary>
        /// Yields null when BindingContext is unset or of another type, which is why callers test
        /// it before use.
        /// </summary>
        private AppShellViewModel AppShellViewModel => BindingContext as AppShellViewModel;
        /// <summary>
        /// Starts as a fresh Guid so the first navigation is not treated as a return to the same
        /// item.
        /// </summary>
        private Guid LastItemGUID = Guid.NewGuid();

        public AppShellView()
        {
            try
            {
                InitializeComponent();
                ItemTemplate = CreateFlyoutItemTemplate();

                // The cast throws if the resource is missing or not a Color; the catch below then
                // skips the rest of setup.
                var primaryColor = (Color)Application.Current.Resources["Primary"];
                if (Device.RuntimePlatform != Device.UWP)
                    DependencyService.Get<IStatusBarStyleManager>().SetColoredStatusBar(primaryColor.ToHex());

                // We need to resolve the AppShellViewModel from here since we can't decorate a Shell with an x:Name
                BindingContext = ViewModelLocator.Resolve<AppShellViewModel>();

                // otherwise ItemTemplate will not be set
                if (AppShellViewModel != null)
                {
                    // Removing before adding keeps the handler attached once, even if this code
                    // runs more than once against the same view model.
                    AppShellViewModel.OnViewModelInitialized -= AppShellViewModel_OnViewModelInitialized;
                    AppShellViewModel.OnViewModelInitialized += AppShellViewModel_OnViewModelInitialized;

                    // Subscribing first means an initialization event raised during this call
                    // still reaches the handler.
                    AppShellViewModel.InitializeViewModel();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        protected override void OnNavigated(ShellNavigatedEventArgs args)
        {
            try
            {
                base.OnNavigated(args);

                // This check comes before the repeat check, so the message is sent on every
                // navigation to the home route, repeats included.
                if (CurrentItem.CurrentItem != null && CurrentItem.CurrentItem.Route == "PAGE_Home")
                {
                    MessagingCenter.Send<AppShellView>(this, "ResetUpcomingScheduleLayout");
                }

                // don't reinit viewmodel, if the same shell item was opened
                if (CurrentItem.Id == LastItemGUID)
                    return;

                // fill proaccount data
                if (CurrentItem is ProAccountFlyoutItem proItem)
                {
                    // Set before reinitializing, so code reading the current outlet ID during that
                    // call sees this outlet.
                    App.SettingsService.Pro_CurrentTenantOutletID = proItem.TenantOutlet.ID;

                    // we need to reinitialize this viewmodel for e.g. the upcoming schedule to load data for the tenant outlet
                    ViewModelLocator.Resolve<HomeBackendViewModel>().InitializeViewModel(proItem.TenantOutlet);
                }


                // Only updated once processing succeeds; after an exception the next navigation to
                // this item is handled as new again.
                LastItemGUID = CurrentItem.Id;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        private void AppShellViewModel_OnViewModelInitialized(object sender, EventArgs e)
        {
            try
            {
                if (AppShellViewModel == null) return;

                // clears shell items from xaml
                Items.Clear();

                // flyoutHome comes from the XAML and is re-added here after the clear.
                if (App.IsGartevikApp)
                {
                    Items.Add(flyoutHome);
                }
                else
                {
                    var flyoutItem = new FlyoutItem { Title = Translator.Translate("PAGE_Home"), Style = FlyoutStyle, Icon = "\uDB81\uDEA1" };

                    var tabHome = new Tab { Title = Translator.Translate("PAGE_Home") };
                    tabHome.Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(HomeView)) });
                    tabHome.Icon = new MaterialFontImageSource("\uDB81\uDEA1");
                    tabHome.Style = FlyoutStyle;
                    // This route matches the value OnNavigated checks before sending its reset
                    // message.
                    tabHome.Route = "PAGE_Home";

                    var tabBooking = new Tab { Title = Translator.Translate("PAGE_BookingHistory") };
                    tabBooking.Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(QueryBookingView)) });
                    tabBooking.Icon = new MaterialFontImageSource("\uDB80\uDEDA");
                    tabBooking.Style = FlyoutStyle;
                    tabBooking.Route = "PAGE_BookingHistory";

                    var tabAccountingTR = new Tab { Title = Translator.Translate("PAGE_AccountingTransactionHistory") };
                    tabAccountingTR.Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(QueryAccountingTransactionView)) });
                    tabAccountingTR.Icon = new MaterialFontImageSource("\uDB81\uDCE1");
                    tabAccountingTR.Style = FlyoutStyle;
                    tabAccountingTR.Route = "PAGE_AccountingTransactionHistory";

                    var tabArticle = new Tab { Title = Translator.Translate("PAGE_NewsHistory") };
                    tabArticle.Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(QueryArticleView)) });
                    tabArticle.Icon = new MaterialFontImageSource("\uDB80\uDF65");
                    tabArticle.Style = FlyoutStyle;
                    tabArticle.Route = "PAGE_NewsHistory";

                    // Tabs appear in insertion order: Home, then News, Booking and F&B when
                    // enabled; with News off and both others on, the bar shows Home, Booking
                    // History, Transactions.
                    flyoutItem.Items.Add(tabHome);

                    if (App.IsModuleNews)
                    {
                        flyoutItem.Items.Add(tabArticle);
                    }

                    if (App.IsModuleBooking)
                    {
                        flyoutItem.Items.Add(tabBooking);
                    }

                    if (App.IsModuleFB)
                    {
                        flyoutItem.Items.Add(tabAccountingTR);
                    }

                    Items.Add(flyoutItem);
                }

                // show proaccount outlets only if logged in
                if (App.SettingsService.IsPro)
                {
                    // One flyout item per outlet, in the order the view model lists them.
                    foreach (TenantOutlet tenantOutlet in AppShellViewModel.TenantOutlets)
                    {
                        var proItem = new ProAccountFlyoutItem(tenantOutlet, FlyoutStyle);
                        Items.Add(proItem);
                    }
                }

                // add the menuitems from xaml to the navigation
                Items.Add(menuItemSettings);
                Items.Add(menuItemMyProfile);
                Items.Add(menuItemSignOut);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
