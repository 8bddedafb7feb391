/*
 * Builds each listed page the way the app opens it and checks that it comes up whole. The one test
 * first registers a status bar stub, sets a fresh App as Application.Current, starts a local API
 * server for the app to call and opens as a guest. Then, page by page, it records which exception
 * logs already exist, constructs the page and fails on any new log entry. It also checks that the
 * page has content, or shell items, and that its binding context is exactly the listed view model.
 */
using System;
using System.Linq;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views;
using Xamarin.Forms;
using Xunit;

namespace Gartevik.Tests.Views
{
    /// <summary>
    /// xUnit does not run test classes in the same collection in parallel with one another.
    /// </summary>
    [Collection(HeadlessPlatformCollection.Name)]
    public class PagesTests
    {
        /// <summary>
        /// The head project's status bar (MainActivity registers the Android one).
        /// </summary>
        public class TestStatusBarStyleManager : IStatusBarStyleManager
        {
            /// <summary>
            /// These methods do nothing, so page code that changes the status bar has no effect in
            /// the test.
            /// </summary>
            public void SetColoredStatusBar(string hexColor)
            {
            }

            public void SetWhiteStatusBar()
            {
            }

            public void SetDarkTheme()
            {
            }

            public void SetLightTheme()
            {
            }
        }

        /// <summary>
        /// Each page the app opens, with the view model the locator gives it (null: none).
        /// </summary>
        private static readonly (Type Page, Type ViewModel)[] Pages =
        {
            (typeof(AppShellView), typeof(AppShellViewModel)),
            (typeof(AppShellBackendView), null),
            (typeof(HomeView), typeof(HomeViewModel)),
            (typeof(NewBookingView), typeof(NewBookingViewModel)),
            (typeof(NewBookingPopupView), typeof(NewBookingPopupViewModel)),
            (typeof(BookingSessionSummaryPopupView), typeof(BookingSessionSummaryPopupViewModel)),
            (typeof(BookingDetailView), typeof(BookingDetailViewModel)),
            (typeof(BookingPaymentView), typeof(BookingPaymentViewModel)),
            (typeof(EventView), typeof(EventViewModel)),
            (typeof(MemberRequestView), typeof(MemberRequestViewModel)),
            (typeof(ProAccountSettingsView), typeof(ProAccountSettingsViewModel)),
            (typeof(ProBookingItemView), typeof(ProBookingItemViewModel)),
            (typeof(WelcomeView), typeof(WelcomeViewModel)),
            (typeof(LoginView), typeof(LoginViewModel)),
            (typeof(SignUpView), typeof(SignUpViewModel)),
            (typeof(OTPView), typeof(OTPViewModel)),
            (typeof(ChangePinView), typeof(ChangePinViewModel)),
            (typeof(BrowseView), typeof(BrowseViewModel)),
            (typeof(TenantOutletView), typeof(TenantOutletViewModel)),
            (typeof(BookingItemView), typeof(BookingItemViewModel)),
            (typeof(QueryBookingView), typeof(QueryBookingViewModel)),
            (typeof(CommunityView), typeof(CommunityViewModel)),
            (typeof(EventDetailView), typeof(EventDetailViewModel)),
            (typeof(QueryArticleView), typeof(QueryArticleViewModel)),
            (typeof(ArticleDetailView), typeof(ArticleDetailViewModel)),
            (typeof(AlertListView), typeof(AlertListViewModel)),
            (typeof(AlertDetailView), typeof(AlertDetailViewModel)),
            (typeof(QueryAccountingTransactionView), typeof(QueryAccountingTransactionViewModel)),
            (typeof(MyProfileView), typeof(MyProfileViewModel)),
            (typeof(DeleteMyAccountView), typeof(DeleteMyAccountViewModel)),
            (typeof(ConsumerMemberQrCodeView), typeof(ConsumerMemberQrCodeViewModel)),
            (typeof(SettingsView), typeof(SettingsViewModel)),
            (typeof(HomeBackendView), typeof(HomeBackendViewModel)),
            (typeof(ConsumerMemberSearchView), typeof(ConsumerMemberSearchViewModel)),
            (typeof(ProTenantOutletView), typeof(ProTenantOutletViewModel)),
            (typeof(ProTimeOffView), typeof(ProTimeOffViewModel)),
            (typeof(QueryBookingBackendView), typeof(QueryBookingBackendViewModel)),
        };

        [Fact]
        public void Every_page_is_built_from_its_XAML_with_the_app_resources_and_its_view_model()
        {
            // This has to come before the App and pages are built, since their code may ask
            // DependencyService for this interface.
            DependencyService.Register<IStatusBarStyleManager, TestStatusBarStyleManager>();
            // A new App is set before any page is built, so lookups of the app's resources in each
            // page's XAML find them.
            Application.Current = new Gartevik.MobileConsumer.App();
            // The shell's view model loads the account's pro outlets from the backend as it opens.
            using var api = GartevikApi.ApiServer.Start("http://127.0.0.1:0");
            // Port 0 lets the system choose a free port, and api.Url gives the address actually
            // bound, with a slash appended.
            Gartevik.MobileConsumer.App.SettingsService.ApiConnectionString = api.Url + "/";
            // Opened as a guest: with no session, the profile page has no profile to load.
            Gartevik.MobileConsumer.App.SettingsService.SetGuestUser();

            foreach (var (pageType, viewModelType) in Pages)
            {
                // The GUIDs are snapshotted per page so that only entries logged while this page
                // is built are counted. If A and B exist before and A, B and C after, only C is
                // reported.
                var earlierLogs = BaseApp.ExceptionLogDatabase.Connection.Table<ExceptionLog>().ToList().Select(x => x.GUID).ToList();
                // Each page type needs a public parameterless constructor, and the cast fails for
                // a type that is not a Page.
                var page = (Page)Activator.CreateInstance(pageType);

                // The constructors hand a failure (a XAML error, a missing resource) to
                // ExceptionHandler, which logs it; none may have been logged.
                var logged = BaseApp.ExceptionLogDatabase.Connection.Table<ExceptionLog>().ToList().Where(x => !earlierLogs.Contains(x.GUID)).ToList();
                // The failure message names the page and joins each new entry's type and message
                // with " | ".
                Assert.True(logged.Count == 0, pageType.Name + ": " + string.Join(" | ", logged.Select(x => x.ExceptionType + " " + x.Message)));

                // A Shell has no Content, so its items are checked instead, and a page that is
                // neither a Shell nor a ContentPage fails the cast.
                if (page is Shell shell)
                    Assert.NotEmpty(shell.Items);
                else
                    Assert.NotNull(((ContentPage)page).Content);

                // Pages listed without a view model skip this check, and IsType fails for a
                // subclass of the listed type.
                if (viewModelType != null)
                    Assert.IsType(viewModelType, page.BindingContext);
            }
        }
    }
}
