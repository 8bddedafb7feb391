/*
 * Drives the browse screen: a two-level category filter, a search text, an outlet list, a
 * favourites list, and a booking-item search that can be narrowed to a date and time. Each time
 * the view appears, RefreshData clears the search text and starts the category, outlet and
 * favourite loads without awaiting them, so they run side by side and each handles its own errors.
 * Category taps toggle IsSelected flags on the loaded Category objects, and the selected
 * categories are read back from those flags whenever outlets or booking items are fetched. Tapping
 * an outlet navigates straight on; tapping a booking item first loads its outlet and that outlet's
 * items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Xamarin.Forms;
using static Gartevik.Shared.ApplicationConstants;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class BrowseViewModel : ViewModelBase
    {

        private bool _isLoadingSearch;
        public bool IsLoadingCategories
        {
            get { return _isLoadingSearch; }
            set
            {
                _isLoadingSearch = value;
                OnPropertyChanged(nameof(IsLoadingCategories));
            }
        }
        public bool IsLoadingSearch
        {
            get { return _isLoadingSearch; }
            set
            {
                _isLoadingSearch = value;
                OnPropertyChanged(nameof(IsLoadingSearch));
            }
        }
        /// <summary>
        /// Holds every category from the last load, sorted by name. When a level 1 category is
        /// tapped, the level 2 list is cut from this one by ParentID.
        /// </summary>
        public List<Category> AllCategories { get; set; }
        ObservableCollection<Category> _categories;
        ObservableCollection<TenantOutlet> _outlets;
        // Counts the outlet loads, so that only the latest one's answer is shown.
        int _outletLoadNumber;
        TenantOutlet _selectedOutlet;

        private bool _isLoadingOutlets;
        private bool _isLoadingFavorites;
        private bool _isLoadingRecent;
        public bool IsLoadingOutlets
        {
            get { return _isLoadingOutlets; }
            set
            {
                _isLoadingOutlets = value;
                OnPropertyChanged(nameof(IsLoadingOutlets));
            }
        }
        public bool IsLoadingFavorites
        {
            get { return _isLoadingFavorites; }
            set
            {
                _isLoadingFavorites = value;
                OnPropertyChanged(nameof(IsLoadingFavorites));
            }
        }
        public bool IsLoadingRecent
        {
            get { return _isLoadingRecent; }
            set
            {
                _isLoadingRecent = value;
                OnPropertyChanged(nameof(IsLoadingRecent));
            }
        }

        private bool _isSearchVisible = false;
        private ObservableCollection<TenantOutlet> _outlets_Favorites;
        private string _searchText;


        ObservableCollection<Category> _categories_Level1;
        public ObservableCollection<Category> Categories_Level1
        {
            get { return _categories_Level1; }
            set
            {
                _categories_Level1 = value;
                OnPropertyChanged(nameof(Categories_Level1));
            }
        }
        ObservableCollection<Category> _categories_Level2;
        public ObservableCollection<Category> Categories_Level2
        {
            get { return _categories_Level2; }
            set
            {
                _categories_Level2 = value;
                OnPropertyChanged(nameof(Categories_Level2));
            }
        }

        /// <summary>
        /// Worked out from the IsSelected flags rather than stored, so it raises no change notice
        /// of its own. OnCategoryTapped clears the other flags in a level before it sets one, and
        /// FirstOrDefault gives null when no flag is set.
        /// </summary>
        public Category SelectedCategory_Level1
        {
            get
            {
                if (Categories_Level1 != null)
                {
                    return Categories_Level1.Where(x => x.IsSelected).FirstOrDefault();
                }
                return null;
            }
        }
        public Category SelectedCategory_Level2
        {
            get
            {
                if (Categories_Level2 != null)
                {
                    return Categories_Level2.Where(x => x.IsSelected).FirstOrDefault();
                }
                return null;
            }
        }

        public ObservableCollection<Category> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }

        public Category SelectedCategory
        {
            get
            {
                if (Categories != null)
                {
                    return Categories.Where(x => x.IsSelected).FirstOrDefault();
                }
                return null;
            }
        }
        public ObservableCollection<TenantOutlet> Outlets
        {
            get { return _outlets; }
            set
            {
                _outlets = value;
                OnPropertyChanged(nameof(Outlets));
            }
        }
        public ObservableCollection<TenantOutlet> Outlets_Favorites
        {
            get { return _outlets_Favorites; }
            set
            {
                _outlets_Favorites = value;
                OnPropertyChanged(nameof(Outlets_Favorites));
            }
        }
        public ObservableCollection<BookingItem> BookingItems
        {
            get { return _bookingItems; }
            set
            {
                _bookingItems = value;
                OnPropertyChanged(nameof(BookingItems));
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Moves to the next day once the hour is 23, to match the default time. At 14:20 this is
        /// today and the time is 15:00; at 23:40 it is the next day and the time is 00:00.
        /// </summary>
        private DateTime _selectedDate = DateTime.Now.AddHours(1).Date;
        /// <summary>
        /// The default time is the next whole hour (at 23:xx, midnight of the next day).
        /// </summary>
        private TimeSpan _selectedTime = TimeSpan.FromHours(DateTime.Now.AddHours(1).Hour);

        private bool _isAdvancedSearch;
        public bool IsAdvancedSearch
        {
            get { return _isAdvancedSearch; }
            set
            {
                _isAdvancedSearch = value;
                OnPropertyChanged(nameof(IsAdvancedSearch));
            }
        }

        private bool _isDateSelected;
        public bool IsDateSelected
        {
            get { return _isDateSelected; }
            set
            {
                _isDateSelected = value;
                OnPropertyChanged(nameof(IsDateSelected));
            }
        }
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
            }
        }


        private bool _isTimeSelected;
        public bool IsTimeSelected
        {
            get
            {
                return _isTimeSelected;
            }
            set
            {
                _isTimeSelected = value;
                OnPropertyChanged(nameof(IsTimeSelected));
            }
        }
        public TimeSpan SelectedTime
        {
            get { return _selectedTime; }
            set
            {
                _selectedTime = value;
                OnPropertyChanged(nameof(SelectedTime));
            }
        }


        private ObservableCollection<BookingItem> _bookingItems;


        /// <summary>
        /// Each read of these properties builds a new Command, so the view gets a fresh instance
        /// every time it binds.
        /// </summary>
        public ICommand CommandCategorySelected => new Command<Category>((Category param) => OnCategoryTapped(param));
        public ICommand CommandOutletSelected => new Command<TenantOutlet>((TenantOutlet param) => OutletSelected(param));
        public ICommand CommandBookingItemSelected => new Command<BookingItem>((BookingItem param) => BookingItemSelected(param));

        /// <summary>
        /// Apply reloads the outlet list with the current filters, while Search fetches booking
        /// items instead.
        /// </summary>
        public ICommand CommandApplySearch => new Command(() => LoadTenantOutlet());
        public ICommand CommandSearch => new Command(() => Search());


        public BrowseViewModel(INavigationService navigationService) : base(navigationService)
        {

        }

        /// <summary>
        /// Runs on every appearance, so coming back to this screen resets the search text and
        /// reloads all the lists.
        /// </summary>
        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();
                RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// The three loads are async void and are not awaited, so they overlap. LoadSearchModule
        /// runs up to its first await before the direct LoadTenantOutlet call starts. That load
        /// therefore already sees emptied category lists and asks for outlets with no category.
        /// </summary>
        private void RefreshData()
        {

            try
            {
                this.SearchText = string.Empty;
                LoadSearchModule();
                LoadTenantOutlet();
                LoadFavoriteOutlets();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Empties both category levels first, which drops any selection, so the selected-category
        /// properties return null while the fetch runs.
        /// </summary>
        private async void LoadSearchModule()
        {
            try
            {
                IsLoadingCategories = true;
                Outlets = new ObservableCollection<TenantOutlet>();
                BookingItems = new ObservableCollection<BookingItem>();
                this.SearchText = string.Empty;

                this.Categories_Level1 = new ObservableCollection<Category>();
                this.Categories_Level2 = new ObservableCollection<Category>();
                var result = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync<Category>();
                if (result != null)
                {
                    this.AllCategories = result.OrderBy(x => x.Name).ToList();

                    var level1Cat = this.AllCategories.Where(x => x.Level == 1);

                    this.Categories_Level1 = new ObservableCollection<Category>(level1Cat);

                    // Reloads outlets once the categories are set. This second call supersedes the
                    // one RefreshData made directly.
                    LoadTenantOutlet();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingCategories = false;
            }
        }

        /// <summary>
        /// Searches booking items by the selected level 1 and level 2 category IDs, each null when
        /// nothing is selected. Only in advanced search, with both a date and a time chosen, is a
        /// point in time sent as well. A null result or an exception keeps the previous list.
        /// </summary>
        private async void Search()
        {
            try
            {
                IsLoadingSearch = true;

                var _search = this.SearchText.EmptyIfNull().ToLower();
                DateTimeOffset? _toDT = null;
                if (IsAdvancedSearch && IsDateSelected && IsTimeSelected)
                {
                    // The chosen time of day is added to the chosen date, and the result takes the
                    // offset in force on the device now. So a chosen date with 14:00 becomes 14:00
                    // on that day at today's offset.
                    _toDT = new DateTimeOffset(SelectedDate.Date.Add(SelectedTime), DateTimeOffset.Now.Offset);
                }
                var bookingItems = await ViewModelLocator.Resolve<IBookingItemService>().Browse(SelectedCategory_Level1?.ID, SelectedCategory_Level2?.ID, _toDT);
                if (bookingItems != null)
                {
                    this.BookingItems = new ObservableCollection<BookingItem>(bookingItems);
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
        /// Fetches outlets filtered by the most specific selected category and by the lower-cased
        /// search text, without restricting them to favourites.
        /// </summary>
        private async void LoadTenantOutlet()
        {
            try
            {
                IsLoadingSearch = true;
                // Taken before the await, so the check after the fetch can tell whether another
                // load began in the meantime.
                int loadNumber = ++_outletLoadNumber;

                List<TenantOutlet> outlets = new List<TenantOutlet>();
                int? categoryID = null;
                // Level 2 wins over level 1. With a parent and one of its children both selected,
                // only the child's ID is sent; with neither selected, categoryID stays null.
                if (SelectedCategory_Level2 != null)
                {
                    categoryID = SelectedCategory_Level2.ID;
                }
                else if (SelectedCategory_Level1 != null)
                {
                    categoryID = SelectedCategory_Level1.ID;
                }

                var _search = this.SearchText.EmptyIfNull().ToLower();

                outlets = await ViewModelLocator.Resolve<ITenantOutletService>().GetAsync(categoryID: categoryID, search: _search, favoritesOnly: false);
                // An earlier load that ends after a later one is for a stale filter.
                if (outlets != null && loadNumber == _outletLoadNumber)
                {
                    this.Outlets = new ObservableCollection<TenantOutlet>(outlets);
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
        /// Fills the favourites list without regard to the filters. A null result leaves the
        /// previous list in place.
        /// </summary>
        private async void LoadFavoriteOutlets()
        {
            try
            {
                IsLoadingFavorites = true;

                var result = new List<TenantOutlet>();
                result = await ViewModelLocator.Resolve<ITenantOutletService>().GetAsync(favoritesOnly: true);
                if (result != null)
                {
                    this.Outlets_Favorites = new ObservableCollection<TenantOutlet>(result);
                }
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
        /// The IsBusy guard and flag stop a second tap from starting another navigation while the
        /// first is still in progress. Null taps are ignored.
        /// </summary>
        private async void OutletSelected(TenantOutlet param)
        {
            if (this.IsBusy) return;
            if (param == null) return;

            try
            {
                this.IsBusy = true;
                await NavigateToAsync<TenantOutletViewModel>(param);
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

        private async void BookingItemSelected(BookingItem param)
        {
            if (this.IsBusy) return;
            if (param == null) return;

            try
            {
                // IsLoading also sets IsBusy, so the guard above blocks a second tap.
                this.IsLoading = true;

                // A missing outlet ends the method early, and the finally block still clears
                // IsLoading.
                TenantOutlet _outlet = await ViewModelLocator.Resolve<IGenericService>().GetItemLiveAsync<TenantOutlet>(param.TenantOutletID);
                if (_outlet == null) return;

                // Reloads all booking items of that outlet through a search filter on
                // TenantOutletID. If this returns null, whatever BookingItems the fetched outlet
                // already carried are used instead.
                var result = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<BookingItem>($"({nameof(BookingItem.TenantOutletID)}{FilterOperation.SearchDelimeter_Equals}{_outlet.ID})");
                if (result != null)
                {
                    _outlet.BookingItems = result;
                }

                // Similar items are those in the same group as the tapped item, taken from the
                // outlet's item list; the tapped item is that list's copy, which the new booking
                // page looks for in it.
                var developer = new NewBookingViewModelParameter()
                {
                    SelectedBookingItem = _outlet.BookingItems.FirstOrDefault(x => x.ID == param.ID),
                    Outlet = _outlet,
                    SimilarBookingItems = _outlet.BookingItems.Where(x => x.BookingItemGroupID == param.BookingItemGroupID).ToList()
                };

                // Date and time are passed on only from advanced search. The date needs
                // IsDateSelected, and the start time also needs IsTimeSelected.
                if (IsAdvancedSearch && IsDateSelected)
                {
                    developer.DefaultDate = SelectedDate;
                    if (IsTimeSelected)
                    {
                        developer.StartAt = SelectedTime;
                    }
                }

                await NavigateToAsync<NewBookingViewModel>(developer);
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
        /// Toggles a category. Tapping a selected one deselects it, and tapping another selects it
        /// in place of the current one in the same level. Outlets are cleared first, so no stale
        /// list shows while LoadTenantOutlet fetches again.
        /// </summary>
        private void OnCategoryTapped(Category param)
        {

            try
            {
                if (param == null) return;

                this.Outlets = new ObservableCollection<TenantOutlet>();
                // Read before the loop below, which would clear param itself if it was selected.
                // For example, tapping the selected level 1 category gives false, so it ends
                // unselected and level 2 is emptied.
                var currentSelectedState = !param.IsSelected;

                if (param.Level == 1)
                {
                    foreach (var item in Categories_Level1.Where(x => x.IsSelected == true))
                    {
                        item.IsSelected = false;
                    }

                    if (currentSelectedState)
                    {
                        param.IsSelected = true;

                        // The level 2 list becomes the children of the tapped category, taken from
                        // AllCategories in name order.
                        this.Categories_Level2 = new ObservableCollection<Category>(AllCategories.Where(x => x.ParentID == param.ID));
                    }
                    else
                    {
                        this.Categories_Level2 = new ObservableCollection<Category>();
                    }
                }
                else if (param.Level == 2)
                {
                    // A level 2 tap leaves both the level 1 selection and the level 2 list as they
                    // are.
                    foreach (var item in Categories_Level2.Where(x => x.IsSelected == true))
                    {
                        item.IsSelected = false;
                    }
                    if (currentSelectedState)
                    {
                        param.IsSelected = true;
                    }
                }
                LoadTenantOutlet();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
