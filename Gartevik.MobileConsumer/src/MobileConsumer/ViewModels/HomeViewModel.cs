#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// Properties with a backing field raise OnPropertyChanged from their setters. The
    /// auto-properties AllCategories, PrivateApp_AllBookingItems, SingleTenantOutlet and
    /// ConsumerMembershipBookingItems raise nothing, so the code reads them but the view is never
    /// told when they change.
    /// </summary>
    public class HomeViewModel : ViewModelBase
    {
        #region Private Members      

        /// <summary>
        /// Set to Loading only while the first RefreshData runs, and set back to None in that
        /// method's finally block.
        /// </summary>
        private LayoutState _mainState;
        /// <summary>
        /// Becomes true once, at the end of the first RefreshData, even when that refresh failed.
        /// It decides whether an appearance forces a full search reload and whether the first-load
        /// indicators are shown.
        /// </summary>
        private bool _hasBeenInitialized;
        private bool _isLoadingFirstTime;
        private bool _isLoadingBookings;
        private bool _isRefreshing;
        /// <summary>
        /// Backs IsLoadingSearch. Both LoadSearchModule and RefreshTenantOutlet raise and lower it.
        /// </summary>
        private bool _isLoadingCategories;
        private string? _name;

        private ObservableCollection<TenantOutlet>? _outlets;
        // Counts the outlet loads, so that only the latest one's answer is shown.
        private int _outletLoadNumber;
        private ObservableCollection<TenantOutlet>? _outlets_Favorites;
        private ObservableCollection<TenantOutlet>? _outlets_Sport;
        private ObservableCollection<TenantOutlet>? _outlets_HealthWellness;
        private bool _isLoadingFavorites;
        private bool _isLoadingSports;
        private bool _isLoadingHealth;
        private ObservableCollection<Booking>? _upcomingBookings;
        private ObservableCollection<Community>? _communities;
        private ObservableCollection<Category>? _categories_Level1;
        private ObservableCollection<Category>? _categories_Level2;
        private bool _isLoadingCommunities;
        private string? _searchText;
        private bool _isSearchTextVisible;
        private ObservableCollection<BookingItem>? _privateApp_BookingItems;
        /// <summary>
        /// Step of the single-tenant booking flow: 0 shows level-1 categories, 1 shows
        /// subcategories and 2 shows booking items. SingleTenant_CategorySelected moves it forward,
        /// while OnBookingModuleBack and RefreshData move it back.
        /// </summary>
        private int _privateApp_Step;
        private ObservableCollection<SpecialEvent>? _specialEvents;
        /// <summary>
        /// Backs AccountingTransactions.
        /// </summary>
        private ObservableCollection<AccountingTransaction>? _expenses;
        private bool _isLoadingAccounting;
        private ConsumerMember? _consumerMember;
        /// <summary>
        /// Kept apart from IsBusy, so the QR code guard does not depend on the page-wide busy flag.
        /// </summary>
        private bool isQrCodeBusy;
        private bool _isLoadingArticles;
        private ObservableCollection<Article>? _articles;
        private Wallet? _bookingWallet;

        #endregion

        #region Public Properties

        public LayoutState MainState
        {
            get => _mainState;
            set
            {
                _mainState = value;

                OnPropertyChanged(nameof(MainState));
            }
        }

        public string? Name
        {
            get => _name;
            set
            {
                _name = value;

                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsLoadingFirstTime
        {
            get => _isLoadingFirstTime;
            set
            {
                _isLoadingFirstTime = value;

                OnPropertyChanged(nameof(IsLoadingFirstTime));
            }
        }

        public bool IsLoadingBookings
        {
            get => _isLoadingBookings;
            set
            {
                _isLoadingBookings = value;

                OnPropertyChanged(nameof(IsLoadingBookings));
            }
        }

        public bool IsLoadingSearch
        {
            get => _isLoadingCategories;
            set
            {
                _isLoadingCategories = value;

                OnPropertyChanged(nameof(IsLoadingSearch));
            }
        }

        public bool IsLoadingFavorites
        {
            get => _isLoadingFavorites;
            set
            {
                _isLoadingFavorites = value;

                OnPropertyChanged(nameof(IsLoadingFavorites));
            }
        }

        public bool IsLoadingSports
        {
            get => _isLoadingSports;
            set
            {
                _isLoadingSports = value;

                OnPropertyChanged(nameof(IsLoadingSports));
            }
        }

        public bool IsLoadingHealth
        {
            get => _isLoadingHealth;
            set
            {
                _isLoadingHealth = value;

                OnPropertyChanged(nameof(IsLoadingHealth));
            }
        }

        public bool IsLoadingAccounting
        {
            get => _isLoadingAccounting;
            set
            {
                _isLoadingAccounting = value;

                OnPropertyChanged(nameof(IsLoadingAccounting));
            }
        }

        public bool IsLoadingCommunities
        {
            get => _isLoadingCommunities;
            set
            {
                _isLoadingCommunities = value;

                OnPropertyChanged(nameof(IsLoadingCommunities));
            }
        }

        public bool IsLoadingArticles
        {
            get => _isLoadingArticles;
            set
            {
                _isLoadingArticles = value;

                OnPropertyChanged(nameof(IsLoadingArticles));
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;

                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public ObservableCollection<TenantOutlet>? Outlets
        {
            get => _outlets;
            set
            {
                _outlets = value;

                OnPropertyChanged(nameof(Outlets));
                // IsMultiTenant is computed from Outlets, so each time the list is replaced,
                // IsMultiTenant is announced as well.
                OnPropertyChanged(nameof(IsMultiTenant));
            }
        }

        public ObservableCollection<TenantOutlet>? Outlets_Favorites
        {
            get => _outlets_Favorites;
            set
            {
                _outlets_Favorites = value;

                OnPropertyChanged(nameof(Outlets_Favorites));
            }
        }

        public ObservableCollection<TenantOutlet>? Outlets_Sport
        {
            get => _outlets_Sport;
            set
            {
                _outlets_Sport = value;

                OnPropertyChanged(nameof(Outlets_Sport));
            }
        }

        public ObservableCollection<TenantOutlet>? Outlets_HealthWellness
        {
            get => _outlets_HealthWellness;
            set
            {
                _outlets_HealthWellness = value;

                OnPropertyChanged(nameof(Outlets_HealthWellness));
            }
        }

        public ObservableCollection<Booking>? UpcomingBookings
        {
            get => _upcomingBookings;
            set
            {
                _upcomingBookings = value;

                OnPropertyChanged(nameof(UpcomingBookings));
            }
        }

        public ObservableCollection<Community>? Communities
        {
            get => _communities;
            set
            {
                _communities = value;

                OnPropertyChanged(nameof(Communities));
            }
        }

        /// <summary>
        /// Holds categories for looking up children by ParentID. In the multi-tenant path it holds
        /// every category sorted by name; in the single-tenant path it holds only active ones.
        /// </summary>
        public List<Category>? AllCategories { get; set; }

        public ObservableCollection<Category>? Categories_Level1
        {
            get => _categories_Level1;
            set
            {
                _categories_Level1 = value;

                OnPropertyChanged(nameof(Categories_Level1));
                // Both selected-category properties are derived from these collections, so
                // replacing either collection re-announces them.
                OnPropertyChanged(nameof(SelectedCategory_Level1));
                OnPropertyChanged(nameof(SelectedCategory_Level2));
            }
        }

        public ObservableCollection<Category>? Categories_Level2
        {
            get => _categories_Level2;
            set
            {
                _categories_Level2 = value;

                OnPropertyChanged(nameof(Categories_Level2));
                OnPropertyChanged(nameof(SelectedCategory_Level1));
                OnPropertyChanged(nameof(SelectedCategory_Level2));
            }
        }

        /// <summary>
        /// Returns the first category in Categories_Level1 whose IsSelected is true, or null when
        /// the list is missing or nothing is selected. Flipping IsSelected on an item does not pass
        /// through this class's setters, so code that changes a selection in place must raise this
        /// property itself.
        /// </summary>
        public Category? SelectedCategory_Level1
        {
            get
            {
                if (this.Categories_Level1 != null)
                {
                    return this.Categories_Level1.Where(x => x.IsSelected).FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same rule as SelectedCategory_Level1, applied to Categories_Level2. A selected
        /// subcategory takes priority over its parent in RefreshTenantOutlet and decides the back
        /// step in OnBookingModuleBack.
        /// </summary>
        public Category? SelectedCategory_Level2
        {
            get
            {
                if (this.Categories_Level2 != null)
                {
                    return this.Categories_Level2.Where(x => x.IsSelected).FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
        }

        public string? SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;

                OnPropertyChanged(nameof(SearchText));
            }
        }

        public bool IsSearchTextVisible
        {
            get => _isSearchTextVisible;
            set
            {
                _isSearchTextVisible = value;

                OnPropertyChanged(nameof(IsSearchTextVisible));
            }
        }

        public ConsumerMember? ConsumerMember
        {
            get => _consumerMember;
            set
            {
                _consumerMember = value;

                OnPropertyChanged(nameof(ConsumerMember));
            }
        }

        public bool IsGartevikApp => App.IsGartevikApp;

        public bool IsMultiTenant
        {
            get
            {
                // The Gartevik app always counts as multi-tenant. Any other app counts as
                // multi-tenant only when more than one outlet is loaded, so zero or one outlet
                // gives the single-venue flow.
                if (this.IsGartevikApp || (this.Outlets != null && this.Outlets.Count > 1))
                    return true;

                return false;
            }
        }

        public bool IsModuleBooking => App.IsModuleBooking;

        public bool IsModuleFB => App.IsModuleFB;

        public bool IsModuleNews => App.IsModuleNews;

        public ObservableCollection<BookingItem>? PrivateApp_BookingItems
        {
            get => _privateApp_BookingItems;
            set
            {
                _privateApp_BookingItems = value;

                OnPropertyChanged(nameof(PrivateApp_BookingItems));
            }
        }

        /// <summary>
        /// Holds every mobile-visible booking item of the single outlet, ordered by SortOrder. The
        /// per-category lists shown in the flow are filtered from it by CategoryID.
        /// </summary>
        public List<BookingItem>? PrivateApp_AllBookingItems { get; set; }

        /// <summary>
        /// The outlet used by the single-tenant flow. SingleTenant_LoadBookingItems sets it, and it
        /// is passed on to NewBookingViewModel with each booking.
        /// </summary>
        public TenantOutlet? SingleTenantOutlet { get; set; }

        public ObservableCollection<SpecialEvent>? SpecialEvents
        {
            get => _specialEvents;
            set
            {
                _specialEvents = value;

                OnPropertyChanged(nameof(SpecialEvents));
            }
        }

        public ObservableCollection<AccountingTransaction>? AccountingTransactions
        {
            get => _expenses;
            set
            {
                _expenses = value;

                OnPropertyChanged(nameof(AccountingTransactions));
            }
        }

        public Wallet? BookingWallet
        {
            get => _bookingWallet;
            set
            {
                _bookingWallet = value;

                OnPropertyChanged(nameof(BookingWallet));
            }
        }

        public ObservableCollection<Article>? Articles
        {
            get => _articles;
            set
            {
                _articles = value;

                OnPropertyChanged(nameof(Articles));
            }
        }

        /// <summary>
        /// Membership entries of the current consumer, loaded together with the booking items. The
        /// single-tenant handlers allow a booking only when an item's GUID, or in the
        /// membership-credit path the category's ID, appears here.
        /// </summary>
        public List<ConsumerMembershipBookingItem>? ConsumerMembershipBookingItems { get; set; }

        #endregion

        #region Page Navigation Props

        public int PrivateApp_Step
        {
            get => _privateApp_Step;
            set
            {
                _privateApp_Step = value;
                OnPropertyChanged(nameof(PrivateApp_Step));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command getter builds a new Command on every read, so no command keeps state.
        /// Repeated taps are instead filtered by the IsBusy checks inside the handlers. This
        /// command forces the outlet search to reset and reload.
        /// </summary>
        public ICommand CommandForceRefreshData => new Command(() => RefreshData(true));

        public ICommand CommandOutletSelected => new Command<TenantOutlet>((param) => OutletSelected(param));

        public ICommand CommandCategorySelected => new Command<Category>((param) => OnCategoryTapped(param));

        /// <summary>
        /// Reruns the outlet search with the current text and category selection, without resetting
        /// either.
        /// </summary>
        public ICommand CommandApplySearch => new Command(() => RefreshTenantOutlet());

        public ICommand CommandBookingSelected => new Command<Booking>((param) => BookingSelected(param));

        public ICommand CommandShowHideSearchText => new Command(() => IsSearchTextVisible = !IsSearchTextVisible);

        public ICommand CommandSettings => new Command(() => OnSettingsTapped());

        public ICommand CommandShowFlyout => new Command(() => OnShowFlyout());

        public ICommand CommandBookingItemSelected => new Command<BookingItem>((param) => SingleTenant_OnBookingItemSelected(param));

        public ICommand CommandAccountingTransactionSelected => new Command<AccountingTransaction>((param) => OnAccountingTransactionSelected(param));

        public ICommand CommandAccountinTransactionViewAll => new Command(() => OnViewAllAccountingTransactions());

        public ICommand CommandConsumerMemberQrCode => new Command(() => OnConsumerMemberQrCodeTapped());

        public ICommand CommandAddNew => new Command(() => OnAddNewTapped());

        public ICommand CommandCommunitySelected => new Command<Community>((param) => CommunitySelected(param));

        public ICommand CommandSingleTenantCategorySelected => new Command<Category>((param) => SingleTenant_CategorySelected(param));

        public ICommand CommandBookingModuleBack => new Command(() => OnBookingModuleBack());

        public ICommand CommandArticleSelected => new Command<Article>((param) => OnArticleSelected(param));

        public ICommand CommandArticlesViewAll => new Command(() => OnViewAllArticles());

        public ICommand CommandAlerts => new Command(() => OnAlertsTapped());

        /// <summary>
        /// Every tap handler of this shape returns at once while IsBusy is set, holds the flag
        /// during the navigation and clears it in finally, so a failed navigation cannot leave the
        /// page locked.
        /// </summary>
        private async void OnAlertsTapped()
        {
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;

                await this.NavigateToAsync<AlertListViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only passes the navigation service to the base class. Data loading starts from
        /// OnViewAppearing.
        /// </summary>
        public HomeViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Any exception from reading the name or starting the refresh is reported, not rethrown.
        /// Errors from the refresh itself are handled inside RefreshData.
        /// </summary>
        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();

                // Keeps only the first word of the stored name: "first last" becomes "first", and
                // a name without a space is kept whole.
                this.Name = App.SettingsService.Name.Split(" ").FirstOrDefault();

                // The first appearance forces a full outlet and category reload. Later appearances
                // refresh the other module data but keep the current search text and selection.
                RefreshData(!_hasBeenInitialized);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Moves the single-tenant flow back one level. Step 0 has no earlier level, so it is left
        /// unchanged.
        /// </summary>
        public void OnBookingModuleBack()
        {
            try
            {
                if (this.PrivateApp_Step == 1)
                {
                    this.PrivateApp_Step = 0;
                }
                else if (this.PrivateApp_Step == 2)
                {
                    // From the booking items, the flow returns to the subcategory list only if the
                    // user came through it. When a level-1 category had zero or one subcategory,
                    // the step-1 list was skipped and cleared, so back returns straight to the
                    // category list.
                    if (this.SelectedCategory_Level2 != null)
                    {
                        this.PrivateApp_Step = 1;
                    }
                    else
                    {
                        this.PrivateApp_Step = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Public Methods

        #endregion

        #region Data Refresh Methods

        /// <summary>
        /// Loads the home data for the enabled modules. forceRefresh only decides whether the
        /// outlet search is reset and reloaded; the other loads run on every call.
        /// </summary>
        private async void RefreshData(bool forceRefresh)
        {
            // A refresh that is already running makes this call return without doing anything.
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;
                // Closes any open single-tenant drill-down on every refresh.
                PrivateApp_Step = 0;

                if (!_hasBeenInitialized)
                {
                    this.IsLoadingFirstTime = true;
                    this.MainState = LayoutState.Loading;
                }

                // Awaited before the module checks below, so it finishes first. If it throws,
                // every load is skipped and control goes straight to finally.
                var licenceService = ViewModelLocator.Resolve<ILicenceService>();
                await licenceService.GetRecord();

                // The loaders are async void and are not awaited. Each one sets its loading flag
                // before its first await, and that is what lets the polling loop below see it as
                // running.
                if (this.IsModuleBooking)
                {
                    LoadUpcomingBookings();

                    // Without forceRefresh, the outlet list, categories and search text stay as
                    // they are.
                    if (forceRefresh)
                        LoadSearchModule();

                    LoadFavorites();
                    LoadCommunities();
                }

                if (this.IsModuleFB)
                {
                    LoadAccounting();
                }

                if (this.IsModuleNews)
                {
                    LoadNews();
                }

                // Polls every 100 ms until the booking, search, favourites and accounting loads
                // end, keeping IsBusy set meanwhile. Communities, articles and the wallet lookup
                // are not tracked here and may still be loading when the loop exits.
                while (this.IsLoadingBookings || this.IsLoadingSearch || this.IsLoadingFavorites || this.IsLoadingAccounting)
                {
                    await Task.Delay(100);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;

                // Runs even when the refresh failed, so a failed first load still leaves the
                // Loading state and later appearances no longer force a reload.
                if (!_hasBeenInitialized)
                {
                    this.IsLoadingFirstTime = false;
                    this.MainState = LayoutState.None;
                    _hasBeenInitialized = true;
                }

                // Lowered only here, once IsBusy has been released.
                this.IsRefreshing = false;
            }
        }

        /// <summary>
        /// Resets and rebuilds the outlet search. It merges favourite outlets with all outlets,
        /// then either loads the category filter (multi-tenant) or prepares the single-tenant
        /// booking flow for the first outlet.
        /// </summary>
        private async void LoadSearchModule()
        {
            try
            {
                IsLoadingSearch = true;
                // Bumping the counter makes any RefreshTenantOutlet still waiting for its answer
                // drop that answer, so an older search cannot overwrite the list rebuilt here.
                // This method does not check the counter itself.
                ++_outletLoadNumber;

                // Clears the search text and both category lists before loading, so the previous
                // selection is gone even if the loads below fail.
                SearchText = string.Empty;
                Categories_Level1 = new ObservableCollection<Category>();
                Categories_Level2 = new ObservableCollection<Category>();

                List<TenantOutlet> tempList = new List<TenantOutlet>();

                // FAV
                List<TenantOutlet> favoriteList = await ViewModelLocator.Resolve<ITenantOutletService>().GetAsync(null, null, favoritesOnly: true);
                // Favourites are added first and marked IsFavorite, so they lead the merged list.
                if (favoriteList != null)
                {
                    foreach (TenantOutlet outlet in favoriteList)
                    {
                        outlet.IsFavorite = true;
                        tempList.Add(outlet);
                    }
                }

                // ALL
                List<TenantOutlet> allList = new List<TenantOutlet>();
                allList = await ViewModelLocator.Resolve<ITenantOutletService>().GetAsync();
                if (allList != null)
                {
                    foreach (TenantOutlet outlet in allList)
                    {
                        // Skips outlets already added as favourites, matching by GUID. Example:
                        // favourites {A} and all outlets {A, B} give [A (favourite), B].
                        if (!tempList.Any(x => x.GUID == outlet.GUID))
                            tempList.Add(outlet);
                    }
                }

                this.Outlets = new ObservableCollection<TenantOutlet>(tempList);

                // IsMultiTenant reads Outlets, so Outlets must be assigned before this check. With
                // an empty list outside the Gartevik app, this takes the single-tenant path.
                if (this.IsMultiTenant)
                {
                    // The multi-tenant category list uses every returned category, sorted by name,
                    // and its top row holds those with Level 1. No IsActive filter is applied
                    // here, unlike the single-tenant path.
                    List<Category> categories = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync<Category>();

                    if (categories != null)
                    {
                        this.AllCategories = categories.OrderBy(x => x.Name).ToList();
                        IEnumerable<Category> level1Categories = this.AllCategories.Where(x => x.Level == 1);
                        Categories_Level1 = new ObservableCollection<Category>(level1Categories);
                    }
                }
                else
                {
                    // Single tenant
                    TenantOutlet singleTenantOutlet = this.Outlets.FirstOrDefault();
                    // Awaited, so IsLoadingSearch stays true until the single-tenant categories,
                    // membership entries and booking items are in place. FirstOrDefault gives null
                    // when no outlet came back.
                    await SingleTenant_LoadBookingItems(singleTenantOutlet);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingSearch = false;
            }
        }

        /// <summary>
        /// Runs the filtered outlet search from the selected category and the search text, and
        /// publishes the answer only if no newer outlet load has started meanwhile.
        /// </summary>
        private async void RefreshTenantOutlet()
        {
            try
            {
                IsLoadingSearch = true;
                // Captures this load's number. A later call to LoadSearchModule or
                // RefreshTenantOutlet increments the field, which marks this load as stale.
                int loadNumber = ++_outletLoadNumber;

                List<TenantOutlet> tempList = new List<TenantOutlet>();

                // SEARCH
                var categoryID = default(int?);
                // A selected subcategory is the narrower filter and takes priority over its
                // parent. With neither selected, categoryID stays null.
                if (SelectedCategory_Level2 != null)
                {
                    categoryID = SelectedCategory_Level2.ID;
                }
                else if (SelectedCategory_Level1 != null)
                {
                    categoryID = SelectedCategory_Level1.ID;
                }
                // The search text is lowercased before it is sent to the service.
                string text = SearchText.EmptyIfNull().ToLower();
                List<TenantOutlet> allList = new List<TenantOutlet>();
                allList = await ViewModelLocator.Resolve<ITenantOutletService>().GetAsync(categoryID, text);
                // An earlier load that ends after a later one is for a stale filter.
                if (loadNumber != _outletLoadNumber) return;
                // Removes duplicates by GUID within the single result. No favourite list is merged
                // here and IsFavorite is not set, unlike LoadSearchModule.
                if (allList != null)
                {
                    foreach (TenantOutlet outlet in allList)
                    {
                        if (!tempList.Any(x => x.GUID == outlet.GUID))
                            tempList.Add(outlet);
                    }
                }

                this.Outlets = new ObservableCollection<TenantOutlet>(tempList);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingSearch = false;
            }
        }

        /// <summary>
        /// Fills the favourites row from the service's favourites-only query.
        /// </summary>
        private async void LoadFavorites()
        {
            try
            {
                this.IsLoadingFavorites = true;

                List<TenantOutlet> tenantOutletlist = await ViewModelLocator.Resolve<ITenantOutletService>().GetAsync(favoritesOnly: true);
                // A null answer leaves the previous favourites in place, whereas bookings,
                // communities, transactions and articles are replaced by an empty list.
                if (tenantOutletlist == null)
                    return;

                this.Outlets_Favorites = new ObservableCollection<TenantOutlet>(tenantOutletlist);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingFavorites = false;
            }
        }

        /// <summary>
        /// Opens the tapped outlet's page, passing the outlet as the parameter. A null tap is
        /// ignored.
        /// </summary>
        private async void OutletSelected(TenantOutlet? param)
        {
            if (this.IsBusy || param == null)
                return;

            try
            {
                this.IsBusy = true;

                await this.NavigateToAsync<TenantOutletViewModel>(param);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Fetches the booking again by GUID and navigates only when the service returns a record.
        /// A null answer leaves the page as it is.
        /// </summary>
        private async void BookingSelected(Booking? param)
        {
            if (this.IsBusy || param == null)
                return;

            try
            {
                this.IsLoading = true;

                var bookingResponse = await ViewModelLocator.Resolve<IBookingService>().GetRecord(param.GUID);

                if (bookingResponse != null)
                {
                    await this.NavigateToAsync<BookingDetailViewModel>(new BookingDetailViewModelParameter
                    {
                        IsPro = false,
                        Booking = bookingResponse
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Loads the consumer's upcoming bookings sorted by StartAt in ascending order, so the
        /// soonest come first.
        /// </summary>
        private async void LoadUpcomingBookings()
        {
            try
            {
                IsLoadingBookings = true;

                var bookingList = await ViewModelLocator.Resolve<IBookingService>().GetUpcoming_V2(App.SettingsService.ConsumerID,
                                                                                                   10,
                                                                                                   1,
                                                                                                   nameof(Booking.StartAt),
                                                                                                   ApiSortOrder.ASC);

                // A null answer clears the list rather than keeping older bookings.
                if (bookingList == null)
                {
                    this.UpcomingBookings = new ObservableCollection<Booking>();
                    return;
                }

                this.UpcomingBookings = new ObservableCollection<Booking>(bookingList);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingBookings = false;
            }
        }

        /// <summary>
        /// Loads the communities returned for the current consumer. A null answer becomes an empty
        /// list.
        /// </summary>
        private async void LoadCommunities()
        {
            try
            {
                IsLoadingCommunities = true;

                var communityResponse = await ViewModelLocator.Resolve<ICommunityService>().GetByConsumer();

                if (communityResponse == null)
                {
                    this.Communities = new ObservableCollection<Community>();
                    return;
                }

                this.Communities = new ObservableCollection<Community>(communityResponse);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingCommunities = false;
            }
        }

        /// <summary>
        /// Loads the member record and the latest transactions for the consumer, and starts the
        /// wallet lookup.
        /// </summary>
        private async void LoadAccounting()
        {
            try
            {
                IsLoadingAccounting = true;

                // Started without await and not covered by IsLoadingAccounting, so the wallet can
                // arrive after RefreshData has stopped waiting.
                LoadWalletCredit();

                // LOAD MEMBER DETAILS
                string filter = "ID"
                    + ":equals:"
                    + App.SettingsService.ConsumerID;

                // The filter uses the field:equals:value form found throughout this class. With
                // ConsumerID 42 it reads ID:equals:42, so the member is looked up by the
                // consumer's own ID.
                var consumerMemberList = await ViewModelLocator.Resolve<IGenericService>()
                    .GetItemsLiveAsync_Search<ConsumerMember>(criteria: filter);

                if (consumerMemberList != null)
                {
                    // Keeps the previous member when the search returns null.
                    this.ConsumerMember = consumerMemberList.FirstOrDefault();
                }

                // LOAD HISTORY
                string transactionCriteria = nameof(AccountingTransaction.ConsumerID)
                    + ":equals:"
                    + App.SettingsService.ConsumerID;

                // Requests page 1 with 10 transactions per page, newest CreatedDate first.
                var accountingTransactionsList = await ViewModelLocator.Resolve<IGenericService>()
                    .GetItemsLiveAsync_Search<AccountingTransaction>(criteria: transactionCriteria,
                                                                     per_page: 10,
                                                                     page: 1,
                                                                     sort_by: nameof(AccountingTransaction.CreatedDate),
                                                                     sort_order: ApiSortOrder.DESC);

                if (accountingTransactionsList == null)
                {
                    this.AccountingTransactions = new ObservableCollection<AccountingTransaction>();
                    return;
                }

                this.AccountingTransactions = new ObservableCollection<AccountingTransaction>(accountingTransactionsList);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingAccounting = false;
            }
        }

        /// <summary>
        /// Looks up the consumer's wallet of one transaction type. It has no loading flag and
        /// reports its own errors.
        /// </summary>
        private async void LoadWalletCredit()
        {
            try
            {
                // Cleared first, so a wallet that no longer qualifies does not linger. It stays
                // null if the lookup fails.
                this.BookingWallet = null;

                // 1. CONDITIONS 
                string filter = nameof(Wallet.ConsumerID)
                    + ":equals:"
                    + App.SettingsService.ConsumerID
                    + ":and:"
                    + nameof(Wallet.SystemAccountingTransactionTypeID)
                    + ":equals:"
                    + 2;

                // Two equals clauses joined with :and:. With ConsumerID 42 the filter reads
                // ConsumerID:equals:42:and:SystemAccountingTransactionTypeID:equals:2.
                var walletCreditList = await ViewModelLocator.Resolve<IGenericService>()
                    .GetItemsLiveAsync_Search<Wallet>(criteria: filter);

                if (walletCreditList != null && walletCreditList.Any())
                {
                    // When several wallets match, the last one in the returned order is used, and
                    // only if its Balance is above zero. A balance of 0 leaves BookingWallet null.
                    var wallet = walletCreditList.LastOrDefault();

                    if (wallet.Balance > 0)
                        this.BookingWallet = wallet;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads the article list for the news module with a status filter and a headline filter.
        /// </summary>
        private async void LoadNews()
        {
            try
            {
                IsLoadingArticles = true;

                // 1. CONDITIONS
                string filter = "("
                    + nameof(Article.ArticleStatusID)
                    + ":equals:"
                    + 2
                    + ")"
                    + ":and:"
                    + "("
                    + nameof(Gartevik.Models.Article.IsHeadlineExpired)
                    + ":equals:"
                    + 0
                    + ")";

                // Parenthesised clauses joined by :and:. Requests page 1 with 10 articles per
                // page, newest PublishDateTime first.
                var articleList = await ViewModelLocator.Resolve<IGenericService>()
                    .GetItemsLiveAsync_Search<Gartevik.Models.Article>(criteria: filter,
                                                                         per_page: 10,
                                                                         page: 1,
                                                                         sort_by: nameof(Gartevik.Models.Article.PublishDateTime),
                                                                         sort_order: ApiSortOrder.DESC);

                if (articleList == null)
                {
                    this.Articles = new ObservableCollection<Article>();
                    return;
                }

                this.Articles = new ObservableCollection<Article>(articleList);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingArticles = false;
            }
        }

        /// <summary>
        /// Handles category taps in the multi-tenant search: toggles the level-1 or level-2
        /// selection and reruns the outlet search.
        /// </summary>
        private void OnCategoryTapped(Category param)
        {
            try
            {
                if (param == null)
                    return;

                // Empties the outlet list at once, so old results disappear while the new load
                // runs.
                this.Outlets = new ObservableCollection<TenantOutlet>();

                // Read before the loops below clear the flags, so tapping the category that is
                // already selected turns it off.
                bool alreadySelected = param.IsSelected;

                // A level-1 tap clears the level-1 selection. It then either selects the tapped
                // category and lists its children by ParentID, or, if the category was already
                // selected, empties the subcategory row.
                if (param.Level == 1)
                {
                    // L0 All Categories
                    foreach (var category in this.Categories_Level1.Where(x => x.IsSelected = true))
                        category.IsSelected = false;

                    if (!alreadySelected)
                    {
                        // L0 Category
                        param.IsSelected = true;

                        // L1 Sub Categories
                        Categories_Level2 = new ObservableCollection<Category>(this.AllCategories.Where(x => x.ParentID == param.ID));
                    }
                    else
                    {
                        // L1 Sub Categories
                        Categories_Level2 = new ObservableCollection<Category>();
                    }
                }

                // A level-2 tap clears the subcategory selection and leaves the parent selected.
                // Example: tapping the selected subcategory under a selected parent leaves only
                // the parent selected, and the search below filters by the parent's ID.
                if (param.Level == 2)
                {
                    foreach (var category in this.Categories_Level2.Where(x => x.IsSelected = true))
                        category.IsSelected = false;

                    if (!alreadySelected)
                    {
                        // L1 Category
                        param.IsSelected = true;
                    }
                }

                // With no selection left, the full favourites-plus-all list is reloaded and the
                // search text reset. Otherwise only the filtered search runs. Neither call is
                // awaited.
                if (this.SelectedCategory_Level1 == null && this.SelectedCategory_Level2 == null)
                {
                    LoadSearchModule();
                    return;
                }

                RefreshTenantOutlet();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region On Tapped Navigation Methods


        /// <summary>
        /// Opens the settings page, guarded by IsBusy like the other tap handlers.
        /// </summary>
        private async void OnSettingsTapped()
        {
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;

                await this.NavigateToAsync<SettingsViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Opens the shell flyout directly. If GetShell returns null nothing happens, and if the
        /// object is not a Xamarin.Forms.Shell the cast throws and the catch below reports it.
        /// </summary>
        private void OnShowFlyout()
        {
            try
            {
                var currentShell = this.NavigationService.GetShell();

                if (currentShell != null)
                    ((Xamarin.Forms.Shell)currentShell).FlyoutIsPresented = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region PRIVATE APP - V4

        /// <summary>
        /// Prepares the single-tenant flow for one outlet: the category tree, the consumer's
        /// membership entries, the outlet's booking items and the special events. It returns a Task
        /// so LoadSearchModule can await it.
        /// </summary>
        private async Task SingleTenant_LoadBookingItems(TenantOutlet tenantOutlet)
        {
            try
            {
                SingleTenantOutlet = tenantOutlet;

                var service = ViewModelLocator.Resolve<IGenericService>();

                // Get Categories
                List<Category> categories = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync<Category>();
                // Only active categories enter the flow, and the top row here holds categories
                // without a parent rather than those with Level 1.
                List<Category> categoriesFiltered = categories.Where(x => x.IsActive).ToList();
                List<Category> categoriesLevel1 = categoriesFiltered.Where(x => x.ParentID == null).ToList();
                this.AllCategories = categoriesFiltered;
                Categories_Level1 = new ObservableCollection<Category>(categoriesLevel1);
                Categories_Level2 = new ObservableCollection<Category>();

                // LOAD CONSUMER-MEMBERSHIP
                string filter = "("
                    + nameof(ConsumerMembershipBookingItem.ConsumerID)
                    + ":equals:"
                    + App.SettingsService.ConsumerID
                    + ")";

                var consumerMembershipBookingItemList = await ViewModelLocator.Resolve<IGenericService>()
                    .GetItemsLiveAsync_Search<ConsumerMembershipBookingItem>(criteria: filter);

                // Stored even when null. The selection handlers treat a null list as no
                // membership.
                this.ConsumerMembershipBookingItems = consumerMembershipBookingItemList;

                // Get Booking Items
                string bookingItemCriteria = "("
                    + nameof(BookingItem.TenantOutletID)
                    + ":equals:"
                    + this.SingleTenantOutlet.ID
                    + ")"
                    + ":and:"
                    + nameof(BookingItem.IsVisibleOnMobile)
                    + ":equals:"
                    + 1;

                // The criteria limit the result to this outlet's ID and to items visible on
                // mobile.
                List<BookingItem> bookingItems = await service.GetItemsLiveAsync_Search<BookingItem>(criteria: bookingItemCriteria);
                // Sorted by SortOrder, so the per-category lists filtered from it keep this order.
                this.PrivateApp_AllBookingItems = bookingItems.OrderBy(x => x.SortOrder).ToList();

                // Runs synchronously after the booking items are in place.
                SingleTenant_LoadSpecialEvents();
            }
            catch (Exception ex)
            {
                // Errors are reported here and not rethrown, so LoadSearchModule goes on to its
                // own finally.
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens a new booking for one item after checking that members may book it and that it
        /// belongs to the consumer's membership.
        /// </summary>
        private async void SingleTenant_OnBookingItemSelected(BookingItem? bookingItem)
        {
            if (this.IsBusy || bookingItem == null)
                return;

            try
            {
                // After IsBusy is set, two checks can refuse the item with a message:
                // AllowMemberBooking must be true, and the item's GUID must appear in
                // ConsumerMembershipBookingItems. A null membership list counts as not a member.
                this.IsBusy = true;

                // Check if Booking Item not allowed for all member (eg Yoga Teacher)
                if (!bookingItem.AllowMemberBooking)
                {
                    CoreMessageDialog.Show(Translator.Translate(TranslationKey.MSG_BookingItemNotAllowed), "", "OK");
                    return;
                }

                // Check if Booking Item is in the Consumer's Membership
                if (ConsumerMembershipBookingItems == null || !ConsumerMembershipBookingItems.Any(x => x.GUID == bookingItem.GUID))
                {
                    CoreMessageDialog.Show(Translator.Translate(TranslationKey.MSG_BookingItemNotInMembership), "", "OK");
                    return;
                }

                NewBookingViewModelParameter parameter = new NewBookingViewModelParameter
                {
                    SelectedBookingItem = bookingItem,
                    Outlet = SingleTenantOutlet
                };

                // A null group ID becomes 0 and skips this step. With group 7 holding items A, B
                // and C, tapping A passes all three, A included, as SimilarBookingItems.
                if (bookingItem.BookingItemGroupID.GetValueOrDefault(0) > 0)
                {
                    parameter.SimilarBookingItems = PrivateApp_AllBookingItems.Where(x => x.BookingItemGroupID == bookingItem.BookingItemGroupID).ToList();
                }

                await NavigateToAsync<NewBookingViewModel>(parameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Handles a category tap in the single-tenant flow. Phone-only and planning-URL categories
        /// are handled outside the flow. Otherwise the tap moves down through subcategories to
        /// booking items, opening a booking directly when one item remains or, for
        /// membership-credit items, when an eligible set is found.
        /// </summary>
        private async void SingleTenant_CategorySelected(Category? category)
        {
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;

                if (category.IsPhoneCallBookingOnly)
                {
                    // A phone-only category without a number does nothing. Otherwise the call is
                    // placed only after the user confirms.
                    if (string.IsNullOrEmpty(category.PhoneNumberBooking))
                        return;

                    string btnText = Translator.Translate(TranslationKey.YesCallNow);
                    bool response = await CoreMessageDialog.ConfirmAsync(Translator.Translate(TranslationKey.MSG_CategoryRequirePhoneCallBooking), "", btnText);

                    if (response)
                        Functions.PlacePhoneCall(category.PhoneNumberBooking);

                    return;
                }

                if (category.IsUrlPlanningOnly && !string.IsNullOrEmpty(category.PlanningUrl))
                {
                    // The file name is the part after the last slash, and the extension is the
                    // part after the last dot. The "pdf" match is case-sensitive. Example: a URL
                    // ending in /plan.pdf gives plan.pdf and pdf, while /plan.PDF gives PDF and
                    // opens as a link. A name without a dot gives the whole name as its extension.
                    string filename = category.PlanningUrl.Substring(category.PlanningUrl.LastIndexOf("/") + 1);
                    string extension = filename.Substring(filename.LastIndexOf(".") + 1);

                    if (extension == "pdf")
                    {
                        // PDFs are cached under LocalApplicationData by file name, so a later tap
                        // on the same file opens the saved copy without downloading it again.
                        string localPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                        var path = Path.Combine(localPath, filename);
                        if (!File.Exists(path))
                        {
                            var webClient = new WebClient();
                            var stream = await webClient.OpenReadTaskAsync(category.PlanningUrl);

                            // Writes to a .part file and renames it only after the copy ends. An
                            // interrupted download therefore never leaves a partial file under the
                            // final name, which the File.Exists check would otherwise treat as
                            // cached.
                            var tempPath = path + ".part";
                            using (var file = File.Create(tempPath))
                            {
                                await stream.CopyToAsync(file);
                            }
                            File.Move(tempPath, path);
                        }

                        // Hands the local file to Xamarin.Essentials Launcher to open.
                        if (File.Exists(path))
                        {
                            await Xamarin.Essentials.Launcher.OpenAsync(new OpenFileRequest
                            {
                                File = new ReadOnlyFile(path)
                            });
                        }
                    }
                    else
                    {
                        // Any other extension is opened as a URI.
                        await Xamarin.Essentials.Launcher.OpenAsync(new System.Uri(category.PlanningUrl));
                    }


                    return;
                }

                List<BookingItem>? bookingItems = new List<BookingItem>();

                // A level-1 tap resets the selections on both levels before choosing, so any
                // earlier subcategory selection is dropped.
                if (category.Level == 1)
                {
                    // L0 All Categories
                    foreach (var cat in this.Categories_Level1.Where(x => x.IsSelected = true))
                        cat.IsSelected = false;

                    // L1 Sub Categories
                    foreach (var cat in this.Categories_Level2.Where(x => x.IsSelected = true))
                        cat.IsSelected = false;

                    // L0 Category
                    category.IsSelected = true;

                    // L1 Sub Categories
                    List<Category> categoriesLevel2 = this.AllCategories.Where(x => x.ParentID == category.ID).ToList();

                    // With more than one child, the subcategory list is shown at step 1. With no
                    // child, the category's own booking items are used. With exactly one child,
                    // the subcategory step is skipped and that child's items are used directly.
                    if (categoriesLevel2.Count > 1)
                    {
                        Categories_Level2 = new ObservableCollection<Category>(this.AllCategories.Where(x => x.ParentID == category.ID));
                        this.PrivateApp_Step = 1;
                    }
                    else
                    {
                        Categories_Level2 = new ObservableCollection<Category>();

                        if (categoriesLevel2.Count == 0)
                        {
                            // level 1 Booking Items
                            bookingItems = this.PrivateApp_AllBookingItems.Where(x => x.CategoryID == category.ID).ToList();
                        }
                        else if (categoriesLevel2.Count == 1)
                        {
                            // level 2 Booking Items
                            bookingItems = this.PrivateApp_AllBookingItems.Where(x => x.CategoryID == categoriesLevel2[0].ID).ToList();
                        }
                    }
                }
                else if (category.Level == 2)
                {
                    // L1 Sub Categories
                    foreach (var cat in this.Categories_Level2.Where(x => x.IsSelected = true))
                        cat.IsSelected = false;

                    // L1 Category
                    category.IsSelected = true;
                    // Flipping IsSelected in place raises no notification on this class, so the
                    // derived SelectedCategory_Level2 is announced by hand.
                    OnPropertyChanged(nameof(SelectedCategory_Level2));

                    // Goes straight to step 2 even when the subcategory has no items. The
                    // membership-credit shortcut below applies only to level-1 taps.
                    bookingItems = this.PrivateApp_AllBookingItems.Where(x => x.CategoryID == category.ID).ToList();
                    this.PrivateApp_BookingItems = new ObservableCollection<BookingItem>(bookingItems);
                    this.PrivateApp_Step = 2;

                    return;
                }

                // Only level-1 taps reach this point. More than one item normally shows the item
                // list at step 2, one item is opened directly, and zero items leave the step
                // unchanged.
                if (bookingItems.Count > 1)
                {
                    // The item list is set first. Then only the first item's SystemCalendarType
                    // decides whether the list step is skipped.
                    this.PrivateApp_BookingItems = new ObservableCollection<BookingItem>(bookingItems);

                    // Check if need to skip BookingItem step
                    if (bookingItems[0].SystemCalendarType == SystemCalendarType.MembershipCredit)
                    {
                        // In this path membership is matched by CategoryID rather than by item
                        // GUID. After that, an item is kept only if its GUID is in the membership
                        // and it allows member booking.
                        if (this.ConsumerMembershipBookingItems == null || !this.ConsumerMembershipBookingItems.Any(x => x.CategoryID == category.ID))
                        {
                            CoreMessageDialog.Show(Translator.Translate(TranslationKey.MSG_BookingItemNotInMembership), "", "OK");
                            return;
                        }

                        var items = bookingItems.Where(x => this.ConsumerMembershipBookingItems.Any(y => y.GUID == x.GUID) && x.AllowMemberBooking).ToList();
                        if (!items.Any())
                        {
                            CoreMessageDialog.Show(Translator.Translate(TranslationKey.MSG_BookingItemNotInMembership), "", "OK");
                            return;
                        }

                        // Skips the item list and opens a new booking with every eligible item,
                        // with ShowAllEvents set.
                        NewBookingViewModelParameter parameter = new NewBookingViewModelParameter
                        {
                            ShowAllEvents = true,
                            SimilarBookingItems = items,
                            Outlet = SingleTenantOutlet,
                            Category = category,
                        };

                        await NavigateToAsync<NewBookingViewModel>(parameter);
                    }
                    else
                    {
                        this.PrivateApp_Step = 2;
                    }
                }
                else if (bookingItems.Count == 1)
                {
                    // IsBusy must be cleared first, because SingleTenant_OnBookingItemSelected
                    // returns at once while it is set. That call is not awaited, so this method's
                    // finally runs as soon as the call reaches its first await.
                    IsBusy = false;
                    SingleTenant_OnBookingItemSelected(bookingItems[0]);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Replaces SpecialEvents with a one-item list built in this method. No service is called.
        /// </summary>
        private void SingleTenant_LoadSpecialEvents()
        {
            try
            {
                SpecialEvents = new ObservableCollection<SpecialEvent>();

                List<SpecialEvent> templist = new List<SpecialEvent>();
                templist.Add(new SpecialEvent
                {
                    ID = 1,
                    GUID = Guid.NewGuid(),
                    Name = "Journée Portes Ouvertes",
                    Description = "Venez profiter de la journée ouverte à tout public pour decouvrir nos activités sportives.",
                    IconUrl = "https://files.example/development/PortesOuvertes.jpg"
                });

                SpecialEvents = new ObservableCollection<SpecialEvent>(templist);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion


        #region Accounting transactions convenience

        private void OnAccountingTransactionSelected(AccountingTransaction? param)
        {
        }

        /// <summary>
        /// Switches the shell to another tab by its route name instead of pushing a page. The call
        /// is synchronous, so IsBusy is set only while it runs.
        /// </summary>
        private void OnViewAllAccountingTransactions()
        {
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;

                // Navigate to tabbed page AccountingTransactionHistory
                NavigationService.SetCurrentShellItem("PAGE_AccountingTransactionHistory");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        #endregion

        #region Member QR Code Methods

        /// <summary>
        /// Guarded by isQrCodeBusy rather than IsBusy, so the modal can open while a refresh holds
        /// IsBusy, and a second tap during the transition is ignored.
        /// </summary>
        private async void OnConsumerMemberQrCodeTapped()
        {
            if (isQrCodeBusy)
                return;

            try
            {
                isQrCodeBusy = true;

                await this.NavigateToModalAsync<ConsumerMemberQrCodeViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                isQrCodeBusy = false;
            }
        }

        #endregion

        #region Communities

        /// <summary>
        /// Lets the user choose between creating an event and creating a group, then opens the
        /// chosen page with IsNew set.
        /// </summary>
        private async void OnAddNewTapped()
        {
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;

                var buttonNames = new List<string>
                {
                    Translator.Translate(TranslationKey.PAGE_NewEvent),
                    Translator.Translate(TranslationKey.PAGE_NewGroup)
                };

                var response = await CoreMessageDialog.ActionSheetAsync("", "", "", buttonNames.ToArray());

                // A null or empty answer leaves the page as it is. Otherwise the answer is
                // compared with the same translated labels that were shown, which picks the page.
                if (string.IsNullOrEmpty(response))
                {
                    // Cancelled
                }
                else
                {
                    if (response == buttonNames[0])
                    {
                        await this.NavigateToAsync<EventViewModel>(new EventViewModelParameter { IsNew = true });
                    }
                    else if (response == buttonNames[1])
                    {
                        await this.NavigateToAsync<CommunityViewModel>(new CommunityViewModelParameter { IsNew = true });
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Opens the tapped community with IsNew false, passing the item through as it was
        /// received.
        /// </summary>
        private async void CommunitySelected(Community? param)
        {
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;

                await this.NavigateToAsync<CommunityViewModel>(new CommunityViewModelParameter
                {
                    Community = param,
                    IsNew = false
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        #endregion

        #region Articles

        /// <summary>
        /// Passes the tapped article itself as the navigation parameter.
        /// </summary>
        private async void OnArticleSelected(Article? param)
        {
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;

                await this.NavigateToAsync<ArticleDetailViewModel>(param);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Switches the shell to the news tab by route name. Like the transactions view-all
        /// handler, it holds IsBusy only for the synchronous call.
        /// </summary>
        private void OnViewAllArticles()
        {
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;

                // Navigate to tabbed page NewsHistory
                NavigationService.SetCurrentShellItem("PAGE_NewsHistory");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        #endregion
    }
}
