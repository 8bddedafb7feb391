/*
 * Code-behind for the home page that wires each bindable list in the XAML to a template built in
 * code, hides the shell navigation bar, and adjusts page behaviour while it is shown. Every entry
 * point catches exceptions and passes them to ExceptionHandler instead of letting them escape.
 * While the page is visible, a message from AppShellView scrolls the page back to the top. The
 * back button first steps back through the booking module's steps before allowing normal
 * navigation.
 */
using FFImageLoading;
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Resources;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPageBase
    {
        double PageWidth;
        double PageHeight;

        public HomeView()
        {
            try
            {
                InitializeComponent();

                // The item templates are built in code by the other parts of this class; the XAML
                // only places the lists.
                BindableLayout.SetItemTemplate(layoutUpcomingBookings, new DataTemplate(new UpcomingBookingTemplateLoader { parentValues = new object[] { layoutUpcomingBookings, this } }.LoadDataTemplate));
                BindableLayout.SetItemTemplate(layoutAccountingTransactions, CreateAccountingTransactionTemplate());
                BindableLayout.SetItemTemplate(layoutArticles, new DataTemplate(CreateArticleTemplate));
                BindableLayout.SetItemTemplate(layoutFavorites, new DataTemplate(CreateOutletTile));
                BindableLayout.SetItemTemplate(layoutCommunities, new DataTemplate(new CommunityTemplateLoader { parentValues = new object[] { layoutCommunities, this } }.LoadDataTemplate));
                // Each category level calls CreateCategoryTemplate separately, so the two lists
                // get their own template instances, while favorites and outlets share the
                // CreateOutletTile factory.
                BindableLayout.SetItemTemplate(layoutCategoriesLevel1, CreateCategoryTemplate());
                BindableLayout.SetItemTemplate(layoutCategoriesLevel2, CreateCategoryTemplate());
                BindableLayout.SetItemTemplate(layoutOutlets, new DataTemplate(CreateOutletTile));
                BindableLayout.SetItemTemplate(layoutTenantCategories, CreateTenantCategoryTemplate());
                BindableLayout.SetItemTemplate(layoutTenantSubCategories, CreateSingleTenantCategoryTemplate());

                Shell.SetNavBarIsVisible(this, false);
            }
            catch (Exception e)
            {
                // If a step fails, the page is still constructed, but the templates after the
                // failing line stay unset.
                ExceptionHandler.HandleException(e);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // The matching Unsubscribe in OnDisappearing limits this handler to the time the
                // page is on screen.
                MessagingCenter.Subscribe<AppShellView>(this, "ResetUpcomingScheduleLayout", (sender) =>
                {
                    Scroll.ScrollY = 0;
                });

            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                MessagingCenter.Unsubscribe<AppShellView>(this, "ResetUpcomingScheduleLayout");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // The view model comes from the locator, not from BindingContext.
                var homeViewModel = ViewModelLocator.Resolve<HomeViewModel>();
                // For example, at step 2 the press calls OnBookingModuleBack, and returning true
                // consumes it so the page is not left; at step 0 the default handling applies.
                if (homeViewModel.PrivateApp_Step > 0)
                {
                    homeViewModel.OnBookingModuleBack();
                    return true;
                }
                else
                {
                    return base.OnBackButtonPressed();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                // Returning false leaves the press unconsumed after an error.
                return false;
            }
        }

        /// <summary>
        /// Upcoming booking card loader (HomeView.UpcomingBookingTemplate): the elements above the card, innermost
        /// first, and the page.
        /// </summary>
        private sealed partial class UpcomingBookingTemplateLoader
        {
            /// <summary>
            /// The constructor sets this to two entries, the upcoming-bookings layout and this
            /// page, before LoadDataTemplate is passed to DataTemplate.
            /// </summary>
            internal object[] parentValues;
        }

        /// <summary>
        /// Community tile loader (HomeView.CommunityTemplate): the elements above the tile, innermost first, and
        /// the page.
        /// </summary>
        private sealed partial class CommunityTemplateLoader
        {
            /// <summary>
            /// The constructor sets this to the communities layout and this page.
            /// </summary>
            internal object[] parentValues;
        }
    }
}
