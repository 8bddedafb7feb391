/*
 * Lists bookings in two groups, upcoming and history, for the current consumer or, when IsPro is
 * set, for the current outlet. In pro mode a contact-name search can narrow the list, and in
 * either mode a two-level category picker can. LoadData builds one criteria string. On a forced
 * refresh it resets paging and fetches all upcoming bookings, then fetches one page of past
 * bookings into the history group. View appearance, category taps and search changes all force a
 * refresh. IsLoadingBooking and _refreshPending make sure only one load runs at a time and that a
 * refresh requested meanwhile is not lost.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models.Base;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Xamarin.Forms;
using Gartevik.Shared.Enumerations;
using Gartevik.Core.Services;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class QueryBookingViewModel : ViewModelBase
    {
        #region -------------------------------------------- Fields --------------------------------------------
        private ObservableCollection<Booking> _bookings;
        /// <summary>
        /// The upcoming group comes first, because it is added only during a forced refresh before
        /// the history query runs. The history group follows it.
        /// </summary>
        private ObservableCollection<QueryBookingGroup> _bookingsSource;
        private bool _isFilterPaneVisible;
        private ObservableCollection<Category> _categories_Level1;
        private ObservableCollection<Category> _categories_Level2;
        /// <summary>
        /// A value of -1 turns off the remaining-items trigger of the Xamarin.Forms list.
        /// DefaultRemainingItemsThreshold is set only after a full history page, when more pages
        /// may exist.
        /// </summary>
        private int _remainingItemsThreshold;
        private string _searchText;
        /// <summary>
        /// Set when LoadData(true) is called during a running load. The finally block of that load
        /// reads it and clears it.
        /// </summary>
        private bool _refreshPending;
        /// <summary>
        /// Used only by the history query. The upcoming query passes -1 and no page number instead.
        /// </summary>
        public const int PerPage = 20;
        public const int DefaultRemainingItemsThreshold = 5;
        #endregion


        #region -------------------------------------------- Properties --------------------------------------------
        public bool IsPro { get; set; }
        public ObservableCollection<Booking> Bookings
        {
            get => _bookings;
            set
            {
                _bookings = value;
                OnPropertyChanged("Bookings");
            }
        }
        public ObservableCollection<QueryBookingGroup> BookingsSource
        {
            get => _bookingsSource;
            set
            {
                _bookingsSource = value;
                OnPropertyChanged("BookingsSource");
            }
        }
        /// <summary>
        /// The next history page to request. A forced refresh resets it to 1, and it advances after
        /// each non-null page.
        /// </summary>
        public int BookingPage { get; set; }
        public int RemainingItemsThreshold
        {
            get => _remainingItemsThreshold;
            set
            {
                _remainingItemsThreshold = value;
                OnPropertyChanged("RemainingItemsThreshold");
            }
        }
        public bool IsLoadingBooking { get; set; }
        public bool IsLoadingSearch { get; set; }

        public bool IsFilterPaneVisible
        {
            get => _isFilterPaneVisible;
            set
            {
                _isFilterPaneVisible = value;
                OnPropertyChanged("IsFilterPaneVisible");
            }
        }
        public List<Category> AllCategories { get; set; }
        public ObservableCollection<Category> Categories_Level1
        {
            get => _categories_Level1;
            set
            {
                _categories_Level1 = value;
                OnPropertyChanged("Categories_Level1");
            }
        }
        public ObservableCollection<Category> Categories_Level2
        {
            get => _categories_Level2;
            set
            {
                _categories_Level2 = value;
                OnPropertyChanged("Categories_Level2");
            }
        }
        /// <summary>
        /// Returns null when the list is not loaded or nothing is selected. OnCategoryTapped keeps
        /// at most one item selected per level, so FirstOrDefault picks that item.
        /// </summary>
        public Category SelectedCategory_Level1
        {
            get
            {
                if (Categories_Level1 != null)
                {
                    return Categories_Level1.Where(x => x.IsSelected).FirstOrDefault();
                }
                else
                {
                    return null;
                }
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
                else
                {
                    return null;
                }
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }
        #endregion
        #region -------------------------------------------- Commands --------------------------------------------
        /// <summary>
        /// These getters are expression-bodied, so each read builds a new Command instance.
        /// </summary>
        public ICommand CommandBookingSelected => new Command<Booking>((param) =>
        {
            OnBookingSelected(param);
        });

        /// <summary>
        /// Requests the next history page without a forced refresh, so the groups and BookingPage
        /// are kept.
        /// </summary>
        public ICommand CommandLoadData => (new Command(() =>
        {
            LoadData(false);
        }));

        public ICommand CommandToolbarFilter => (new Command(() =>
        {
            IsFilterPaneVisible = !IsFilterPaneVisible;
        }));

        public ICommand CommandCategorySelected => new Command<Category>((param) =>
        {
            OnCategoryTapped(param);
        });

        public ICommand CommandSearchTextChanged => new Command(() => OnSearchTextChanged());
        #endregion

        /// <summary>
        /// The threshold starts at -1 so no incremental load fires before the first LoadData. IsPro
        /// starts false, which means consumer mode.
        /// </summary>
        public QueryBookingViewModel(INavigationService navigationService) : base(navigationService)
        {
            try
            {
                RemainingItemsThreshold = -1;
                IsPro = false;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
        /// <summary>
        /// Every appearance forces a full reload. Categories are fetched only in the Gartevik app,
        /// and only while AllCategories is still null or empty.
        /// </summary>
        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();
                LoadData(true);
                if (App.IsGartevikApp)
                {
                    if ((AllCategories == null || AllCategories.Count == 0))
                    {
                        LoadSearchModule();
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        #region Methods
        /// <summary>
        /// Async void so commands can call it without waiting. The IsLoadingBooking check drops any
        /// call that arrives while a load is already running, but a refresh requested then is
        /// queued and run once the current load ends.
        /// </summary>
        public async void LoadData(bool forceRefresh)
        {
            if (IsLoadingBooking)
            {
                if (forceRefresh)
                {
                    _refreshPending = true;
                }
                return;
            }
            try
            {
            IsBusy = true;
                IsLoadingBooking = true;
                // For example, a non-pro consumer with ID 42 starts from
                // "(ConsumerID_Participant:equals:42)".
                string criteria = "";
                if (!IsPro)
                {
                    criteria = $"(ConsumerID_Participant:equals:{App.SettingsService.ConsumerID})";
                }
                else
                {
                    criteria = $"(TenantOutletID:equals:{App.SettingsService.Pro_CurrentTenantOutletID})";
                    if (!string.IsNullOrEmpty(SearchText))
                    {
                        // SearchText has its quotes doubled and is URL-encoded, and "%25" is the
                        // URL-encoded "%", so it stays a single literal value.
                        criteria += $":and:(ContactName:like:'%25{Uri.EscapeDataString(SearchText.SanitizeSearchText())}%25')";
                    }
                }

                // A level-2 choice takes precedence and filters on the booking item's category.
                // Otherwise a level-1 choice filters on the outlet's category. For example, level
                // 2 ID 9 gives
                // "(ConsumerID_Participant:equals:42):and:(BookingItem_CategoryID:equals:9)".
                if (SelectedCategory_Level2 != null)
                {
                    criteria += $":and:(BookingItem_CategoryID:equals:{SelectedCategory_Level2.ID})";
                }
                else if (SelectedCategory_Level1 != null)
                {
                    criteria += $":and:(TenantOutlet_CategoryID:equals:{SelectedCategory_Level1.ID})";
                }

                // New collections replace the old ones, so earlier groups are dropped. Upcoming
                // bookings are reloaded only on this path.
                if (forceRefresh)
                {
                    BookingPage = 1;
                    RemainingItemsThreshold = -1;
                    Bookings = new ObservableCollection<Booking>();
                    BookingsSource = new ObservableCollection<QueryBookingGroup>();

                    #region Current and Future Records
                    // The base criteria are wrapped in parentheses so the time condition applies
                    // to the whole filter. The two queries are split on the current time.
                    var upcomingBookingCriteria = "(" + criteria + ")" + ":and:(StartAt:greater_than:" + DateTimeOffset.Now.ToHttpParameterDateTime(true) + ")";
                    // Sorted ascending, so the nearest upcoming booking is listed first.
                    var upcomingBookings = await ViewModelLocator.Resolve<IGenericService>()
                                                                 .GetItemsLiveAsync_Search<Booking>(upcomingBookingCriteria, -1, null, "", "StartAt", ApiSortOrder.ASC, moduleName: "BookingPerConsumer");
                    // When the service returns null, no upcoming group is added and history
                    // becomes the only group.
                    if (upcomingBookings != null)
                    {
                        BookingsSource.Add(new QueryBookingGroup(Translator.Translate("BookingStatus_Upcoming"), upcomingBookings));
                    }
                    #endregion
                }

                // This runs on every call. A non-forced call reuses the current BookingPage and
                // the existing history group.
                var historyBookingCriteria = "(" + criteria + ")" + ":and:(StartAt:strictly_less_than:" + DateTimeOffset.Now.ToHttpParameterDateTime(true) + ")";
                var bookings = await ViewModelLocator.Resolve<IGenericService>()
                                                     .GetItemsLiveAsync_Search<Booking>(historyBookingCriteria, PerPage, BookingPage, null, "StartAt", ApiSortOrder.DESC, moduleName:"BookingPerConsumer");
                if (bookings != null)
                {
                    // With PerPage 20, a page of 20 sets the threshold to 5 so scrolling asks for
                    // more. A page of 13 sets it to -1. If the last page is exactly full, one more
                    // request is made, and its shorter result then stops loading.
                    if (bookings.Count < PerPage)
                    {
                        RemainingItemsThreshold = -1;
                    }
                    else
                    {
                        RemainingItemsThreshold = DefaultRemainingItemsThreshold;
                    }
                    // Only reached for a non-null result, so after a null page the next call asks
                    // for the same page number again.
                    BookingPage++;

                    // The group is found by its translated name, so this lookup relies on
                    // Translate returning the same text each time.
                    QueryBookingGroup historyBookingsGroup = BookingsSource.Where(x => x.GroupName == Translator.Translate("LBL_History")).FirstOrDefault();

                    #region History
                    if (historyBookingsGroup == null)
                    {
                        historyBookingsGroup = new QueryBookingGroup(Translator.Translate("LBL_History"), bookings);
                        BookingsSource.Add(historyBookingsGroup);
                    }
                    #endregion
                    else
                    {
                        // Later pages are merged into the existing group one item at a time
                        // through AddOrReplace.
                        foreach (var item in bookings)
                        {
                            historyBookingsGroup.AddOrReplace(item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
            // Both flags are cleared before _refreshPending is checked, so the queued
            // LoadData(true) gets past the guard at the top.
            IsBusy = false;
                IsLoadingBooking = false;
                if (_refreshPending)
                {
                    _refreshPending = false;
                    LoadData(true);
                }
            }
        }

        /// <summary>
        /// Fetches the consumer's upcoming bookings from IBookingService in pages of 100. It
        /// ignores IsPro, the categories and the search text. It stops after a null page or a page
        /// shorter than 100. For example, 250 bookings take pages 1 and 2 full, then 50 on page 3,
        /// for 250 in total. Any exception is logged and rethrown to the caller.
        /// </summary>
        public async Task<List<Booking>> LoadUpcomingBookings()
        {
            try
            {
                var upcomingBookings = new List<Booking>();
                var page = 1;
                var per_page = 100;
                var isCompleted = false;
                while (!isCompleted)
                {
                    var items = await ViewModelLocator.Resolve<IBookingService>()
                                                      .GetUpcoming_V2(App.SettingsService.ConsumerID, per_page: per_page, page: page, sort_by: "StartAt", sort_order: ApiSortOrder.ASC);
                    if (items != null)
                    {
                        upcomingBookings.AddRange(items);
                    }
                    if (items == null || items.Count() < per_page)
                    {
                        isCompleted = true;
                    }
                    page++;
                }
                return upcomingBookings;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Both level lists are emptied before the fetch. If the service returns null, they stay
        /// empty and AllCategories keeps its old value, so an empty AllCategories makes the next
        /// appearance try again.
        /// </summary>
        private async void LoadSearchModule()
        {
            try
            {
                IsLoadingSearch = true;
                Categories_Level1 = new ObservableCollection<Category>();
                Categories_Level2 = new ObservableCollection<Category>();
                var data = await ViewModelLocator.Resolve<IGenericService>()
                                                 .GetItemsLiveAsync<Category>();
                if (data == null)
                {
                    return;
                }
                // Sorting here keeps both the level-1 list and the level-2 lists built later from
                // AllCategories in name order.
                AllCategories = data.OrderBy(x => x.Name).ToList();
                var categories_Level1 = AllCategories.Where(x => x.Level == 1);
                Categories_Level1 = new ObservableCollection<Category>(categories_Level1);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsLoadingSearch = false;
            }
        }
        /// <summary>
        /// Toggles one category within its level and then forces a reload. The new state is taken
        /// before other items are cleared, because clearing can also clear param itself. On level
        /// 1, selecting an item rebuilds level 2 from its children, and deselecting it empties
        /// level 2. On level 2, only that level's selection changes.
        /// </summary>
        private void OnCategoryTapped(Category param)
        {
            try
            {
                if (param == null)
                {
                    return;
                }
                var isSelected = !param.IsSelected;
                if (param.Level == 1)
                {
                    foreach (var item in Categories_Level1.Where(x => x.IsSelected == true))
                    {
                        item.IsSelected = false;
                    }
                    if (isSelected)
                    {
                        param.IsSelected = true;
                        Categories_Level2 = new ObservableCollection<Category>(AllCategories.Where(x => x.ParentID == param.ID));
                    }
                    else
                    {
                        Categories_Level2 = new ObservableCollection<Category>();
                    }
                }
                if (param.Level == 2)
                {
                    foreach (var item in Categories_Level2.Where(x => x.IsSelected == true))
                    {
                        item.IsSelected = false;
                    }
                    if (isSelected)
                    {
                        param.IsSelected = true;
                    }
                }

                LoadData(true);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
        #endregion
        /// <summary>
        /// Ignored while IsBusy is set, for example during LoadData. It fetches the record again by
        /// GUID and opens the detail page with the same IsPro. If the result is null, nothing
        /// happens.
        /// </summary>
        private async void OnBookingSelected(Booking param)
        {
            if (IsBusy)
                return;
            try
            {
                IsLoading = true;
                var bookingResult = await ViewModelLocator.Resolve<IBookingService>()
                                                          .GetRecord(param.GUID);
            if (bookingResult != null)
            {
                    var parameter = new BookingDetailViewModelParameter
                    {
                        Booking = bookingResult,
                        IsPro = IsPro
                    };
                    await NavigateToAsync<BookingDetailViewModel>(parameter);
            }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void OnSearchTextChanged()
        {
            try
            {
                // A full reload runs for each text change. Calls that arrive during a load are
                // queued by LoadData's guard, so the final text is applied once that load ends.
                LoadData(true);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
