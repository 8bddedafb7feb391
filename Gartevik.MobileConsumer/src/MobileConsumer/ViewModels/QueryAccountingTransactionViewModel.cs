/*
 * Lists the signed-in consumer's accounting transactions page by page, filtered by a date range
 * and an optional text search, and shows credit, debit and net totals plus the billing profile
 * balance. LoadData is the single loading path: it looks up the consumer member to find the
 * billing profile, builds a criteria string for IGenericService, appends each returned page and
 * recomputes the totals over everything loaded. Filter setters, the search command and the date
 * range command call it with forceRefresh, which restarts from page one; the load-more command
 * calls it without. IsLoadingAccounting and _refreshPending let only one load run at a time and
 * run a forced refresh requested meanwhile afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Gartevik.Core.Base;
using Gartevik.Core.Enumerations;
using Gartevik.Core.Extensions;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// Represents QueryAccountingTransactionViewModel
    /// </summary>
    public class QueryAccountingTransactionViewModel : ViewModelBase
    {
        #region Public Varibles


        /// <summary>
        /// The number of items to bring per page
        /// </summary>
        public const int PerPage = 20;

        /// <summary>
        /// The default remaining items threshold to execute a fetch next data operation
        /// </summary>
        public const int DefaultRemainingItemsThreshold = 5;

        /// <summary>
        /// Replaced with a new empty collection on each forced refresh, and pages are then appended
        /// to it in place.
        /// </summary>
        private ObservableCollection<AccountingTransaction> _accountingTransactions;

        /// <summary>
        /// Gets or sets the accounting transactions.
        /// </summary>
        /// <value>The accounting transactions.</value>
        public ObservableCollection<AccountingTransaction> AccountingTransactions
        {
            get
            {
                return _accountingTransactions;
            }
            set
            {
                _accountingTransactions = value;
                OnPropertyChanged(nameof(AccountingTransactions));
            }
        }


        /// <summary>
        /// Next page number to request. It is set to 1 on a forced refresh and incremented after
        /// every page that comes back non-null, so the first fetch asks for page 1 and the next for
        /// page 2.
        /// </summary>
        public int Page { set; get; }

        /// <summary>
        /// True while LoadData runs between its guard and its finally block; it is what makes
        /// overlapping calls get dropped or queued.
        /// </summary>
        private bool _isLoadingAccounting;
        private string _searchText;
        /// <summary>
        /// Set when a forced refresh arrives during a running load. That load's finally block
        /// clears it and starts one forced reload, so several such requests collapse into one.
        /// </summary>
        private bool _refreshPending;
        /// <summary>
        /// A value of -1 disables the list's remaining-items trigger in Xamarin.Forms. It is -1
        /// after a forced reset and after a short page, and DefaultRemainingItemsThreshold after a
        /// full page.
        /// </summary>
        private int _remainingItemsThreshold;

        /// <summary>
        /// Gets or sets the remaining items threshold that triggers fetching the next page
        /// </summary>
        public int RemainingItemsThreshold
        {
            get => _remainingItemsThreshold;
            set
            {
                _remainingItemsThreshold = value;
                OnPropertyChanged(nameof(RemainingItemsThreshold));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading transactions.
        /// </summary>
        /// <value><c>true</c> if this instance is loading transactions; otherwise, <c>false</c>.</value>
        public bool IsLoadingAccounting { get => _isLoadingAccounting; set { _isLoadingAccounting = value; OnPropertyChanged(nameof(IsLoadingAccounting)); } }

        private bool _isDateFilter;
        private decimal _totalDebit;
        private decimal _totalCredit;
        private decimal _balance;

        /// <summary>
        /// Any assignment, even of the same value, triggers a forced reload from page one.
        /// </summary>
        public bool IsDateFilter
        {
            get { return _isDateFilter; }
            set
            {
                _isDateFilter = value;
                OnPropertyChanged(nameof(IsDateFilter));
                LoadData(forceRefresh: true);
            }
        }

        private DateTime _dateFrom = DateTime.Now.Date;
        public DateTime DateFrom
        {
            get { return _dateFrom; }
            set
            {
                _dateFrom = value;
                // Keeps DateFrom no later than DateTo by moving DateTo forward. The DateTo setter
                // then sees a value equal to DateFrom, so it does not move DateFrom back.
                if (value > DateTo)
                {
                    DateTo = value;
                }
                OnPropertyChanged(nameof(DateFrom));
                // When DateTo was moved above, its setter already started a load, which set
                // IsLoadingAccounting before its first await. This second forced call is therefore
                // queued and runs once that load ends.
                LoadData(forceRefresh: true);
            }
        }

        private DateTime _dateTo = DateTime.Now.Date;
        public DateTime DateTo
        {
            get { return _dateTo; }
            set
            {
                _dateTo = value;
                // Mirror of the DateFrom rule: moving DateTo before DateFrom pulls DateFrom back
                // to the same day.
                if (value < DateFrom)
                {
                    DateFrom = value;
                }
                OnPropertyChanged(nameof(DateTo));
                LoadData(forceRefresh: true);
            }
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                bool popResetSelectedCustomer = false;
                // Reloads only when the text goes from non-empty to empty, meaning the search was
                // cleared. Typing alone does not query; the apply-search command does that. A null
                // old or new value counts as empty.
                if (value.EmptyIfNull() == "" && _searchText.EmptyIfNull().Length > 0)
                {
                    popResetSelectedCustomer = true;
                }
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));

                if (popResetSelectedCustomer)
                {
                    LoadData(forceRefresh: true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the total debit.
        /// </summary>
        public decimal TotalDebit
        {
            get => _totalDebit;
            set
            {
                _totalDebit = value;
                OnPropertyChanged(nameof(TotalDebit));
            }
        }

        /// <summary>
        /// Gets or sets the total credit.
        /// </summary>
        public decimal TotalCredit
        {
            get => _totalCredit;
            set
            {
                _totalCredit = value;
                OnPropertyChanged(nameof(TotalCredit));
            }
        }

        private decimal _netPeriod;
        public decimal NetPeriod
        {
            get { return _netPeriod; }
            set
            {
                _netPeriod = value;
                OnPropertyChanged(nameof(NetPeriod));
            }
        }

        /// <summary>
        /// Gets or sets the balance.
        /// </summary>
        public decimal Balance
        {
            get => _balance;
            set
            {
                _balance = value;
                OnPropertyChanged(nameof(Balance));
            }
        }

        /// <summary>
        /// Chooses which date bounds LoadData uses. Setting it does not load anything;
        /// OnAccountingDateRangeTapped follows a change with a reload.
        /// </summary>
        private AccountingDateRange _selectedDateRange;
        public AccountingDateRange SelectedDateRange
        {
            get { return _selectedDateRange; }
            set
            {
                _selectedDateRange = value;
                OnPropertyChanged(nameof(SelectedDateRange));
            }
        }

        /// <summary>
        /// Gets the command when an accounting transaction is selected.
        /// </summary>
        /// <value>The command accounting transaction selected.</value>
        public System.Windows.Input.ICommand CommandAccountingTransactionSelected =>
               new Xamarin.Forms.Command<AccountingTransaction>((param) =>
               {
                   OnAccountingTransactionSelected(param);
               });

        /// <summary>
        /// Gets the command called to load date from remote api to update UI accordingly
        /// </summary>
        public System.Windows.Input.ICommand CommandLoadData => new Xamarin.Forms.Command(() => LoadData(forceRefresh: false));

        /// <summary>
        /// Gets the command to apply search
        /// </summary>
        public System.Windows.Input.ICommand CommandApplySearch => new Xamarin.Forms.Command(() => OnApplySearch());

        /// <summary>
        /// Gets the command when a date range is tapped.
        /// </summary>
        /// <value>The command date range tapped.</value>
        public System.Windows.Input.ICommand CommandAccountingDateRangeTapped =>
               new Xamarin.Forms.Command<AccountingDateRange>((param) =>
               {
                   OnAccountingDateRangeTapped(param);
               });

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Gartevik.MobileConsumer.ViewModels.QueryAccountingTransactionViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        public QueryAccountingTransactionViewModel(Core.Services.INavigationService navigationService) : base(navigationService)
        {
            try
            {
                // This month is the starting range. The setter does not load, so the first load
                // comes from OnViewAppearing.
                SelectedDateRange = AccountingDateRange.ThisMonth;
            }
            catch (Exception er)
            {
                Core.Exceptions.ExceptionHandler.HandleException(er);
            }
        }

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();
                // The balance is refetched on every appearance. Transactions are reloaded only
                // when none are held, so returning to the page keeps the pages already loaded.
                LoadAccount();
                if (AccountingTransactions == null || AccountingTransactions.Count == 0)
                {
                    LoadData(forceRefresh: true);
                }
            }
            catch (Exception er)
            {
                Core.Exceptions.ExceptionHandler.HandleException(er);
            }
        }

        public async void LoadData(bool forceRefresh)
        {
            // A call that arrives while a load is running is dropped, but a forced refresh, such
            // as one from a filter change, is queued and runs once that load ends.
            if (IsLoadingAccounting)
            {
                if (forceRefresh)
                {
                    _refreshPending = true;
                }
                return;
            }

            try
            {
                // Both flags are set before the first await, so any call made while this load runs
                // finds IsLoadingAccounting already true and is dropped or queued.
                IsBusy = true;
                IsLoadingAccounting = true;
                int? billingProfileID = default;
                string memberCriteria = $"{nameof(ConsumerMember.ID)}:equals:{App.SettingsService.ConsumerID}";
                // The billing profile is looked up again on every call, through the member whose
                // ID is the stored consumer ID.
                var members = await (ViewModelLocator.Resolve<IGenericService>()).GetItemsLiveAsync_Search<ConsumerMember>(memberCriteria);
                if (members != null)
                {
                    billingProfileID = members.Select(x => x.BillingProfileID).FirstOrDefault();
                }
                if (!billingProfileID.HasValue)
                {
                    // Without a billing profile the load stops here, before the forced reset, so
                    // the current list and totals stay as they were. The finally block still
                    // clears the loading flags.
                    return;
                }
                if (forceRefresh)
                {
                    // A forced refresh resets paging and disables load-more until this first page
                    // shows whether more items exist.
                    Page = 1;
                    RemainingItemsThreshold = -1;
                    AccountingTransactions = new ObservableCollection<AccountingTransaction>();
                }
                // Every query is scoped to this billing profile, and the search and date clauses
                // are appended with :and:.
                string criteria = $"({nameof(AccountingTransaction.BillingProfileID)}:equals:{billingProfileID.Value})";
                // Writing the trimmed text back through the setter can fire its own forced reload
                // if it becomes empty. That reload is queued and runs once this load ends.
                SearchText = SearchText.EmptyIfNull().Trim();
                if (SearchText.EmptyIfNull().Trim().Length > 0)
                {
                    // The text has its quotes doubled and is URL-encoded, so it stays a single
                    // literal value.
                    var searchText = Uri.EscapeDataString(SearchText.SanitizeSearchText());
                    // The three like clauses are wrapped in one group, so the :or: terms combine
                    // only with each other and the whole group is ANDed with the profile clause.
                    // %25 is the URL-encoded % wildcard on both sides.
                    criteria += $":and:(({nameof(AccountingTransaction.TransactionNo)}:like:'%25{searchText}%25')" +
                        $":or:({nameof(AccountingTransaction.Consumer_Name)}:like:'%25{searchText}%25')" +
                        $":or:({nameof(AccountingTransaction.Description)}:like:'%25{searchText}%25'))";
                }
                string accStartDate = string.Empty, accEndDate = string.Empty;

                switch (SelectedDateRange)
                {
                    case AccountingDateRange.ThisMonth:
                        {
                            // ThisMonth runs from the first of the current month up to, but not
                            // including, the first of the next. Any day in December gives December
                            // 1 to January 1 of the next year, because AddMonths rolls the year
                            // over.
                            var startDate = new DateTime(DateTime.Now.Date.Year, DateTime.Now.Date.Month, 1);
                            accStartDate = startDate.ToHttpParameterDate();
                            accEndDate = startDate.AddMonths(1).ToHttpParameterDate();
                            break;
                        }
                    case AccountingDateRange.LastMonth:
                        {
                            // The month is subtracted before taking day 1, so any day in January
                            // yields the whole of December of the previous year.
                            var tempDate = DateTime.Now.Date.AddMonths(-1);
                            var startDate = new DateTime(tempDate.Year, tempDate.Month, 1);
                            accStartDate = new DateTime(tempDate.Year, tempDate.Month, 1).ToHttpParameterDate();
                            accEndDate = startDate.AddMonths(1).ToHttpParameterDate();
                            break;
                        }
                    case AccountingDateRange.Custom:
                        {
                            accStartDate = DateFrom.Date.ToHttpParameterDate();
                            // A day is added because the upper bound is less_than: DateFrom on the
                            // 3rd and DateTo on the 5th give bounds of the 3rd and the 6th, so all
                            // of the 5th is included.
                            accEndDate = DateTo.Date.AddDays(1).ToHttpParameterDate();
                            break;
                        }
                    default:
                        break;
                }
                criteria += $":and:({nameof(AccountingTransaction.CreatedDate)}:greater_than:{accStartDate}):and:({nameof(AccountingTransaction.CreatedDate)}:less_than:{accEndDate})";
                // Requests the current Page sorted by CreatedDate, newest first. per_page is
                // passed as null, while the page-size check below compares the returned count with
                // PerPage.
                var result = await (ViewModelLocator.Resolve<IGenericService>()).GetItemsLiveAsync_Search<AccountingTransaction>(criteria, per_page: null, page: Page, null, sort_by: nameof(AccountingTransaction.CreatedDate), sort_order: ApiSortOrder.DESC);
                if (result != null)
                {
                    var count = result.Count;
                    // Check for threshold
                    // Items returned are less than number allowed per fetch
                    if (count < PerPage)
                    {
                        // Stop next data fetch
                        RemainingItemsThreshold = -1;
                    }
                    else
                    {
                        // Enable next data fetch
                        RemainingItemsThreshold = DefaultRemainingItemsThreshold;
                    }
                    // Advanced only when a result came back, so a null result requests the same
                    // page again on the next call.
                    Page++;
                    foreach (var item in result)
                    {
                        // Items are appended in the order they arrive; with newest-first sorting,
                        // each later page adds older transactions at the end.
                        AccountingTransactions.Add(item);
                    }
                }
                // Totals are recomputed over every loaded item, not just this page, so they cover
                // only the pages fetched so far. Amounts of 50, -20 and -5 give TotalCredit 50,
                // TotalDebit -25 and NetPeriod 25, and zero amounts count toward neither.
                TotalCredit = AccountingTransactions.Where(x => x.Amount > 0).Sum(x => x.Amount);
                TotalDebit = AccountingTransactions.Where(x => x.Amount < 0).Sum(x => x.Amount);
                NetPeriod = TotalCredit + TotalDebit;
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
                IsLoadingAccounting = false;
                // Checked after the flags are cleared, so the queued forced load passes the guard
                // and starts from page one.
                if (_refreshPending)
                {
                    _refreshPending = false;
                    LoadData(forceRefresh: true);
                }
            }

        }

        public async void LoadAccount()
        {
            try
            {
                string criteria = $"{nameof(ConsumerMember.ID)}:equals:{App.SettingsService.ConsumerID}";
                var members = await (ViewModelLocator.Resolve<IGenericService>()).GetItemsLiveAsync_Search<ConsumerMember>(criteria);
                if (members != null)
                {
                    var member = members.FirstOrDefault();
                    if(member != null)
                    {
                        // A null balance shows as 0, and no matching member leaves the previous
                        // Balance in place.
                        Balance = member.BillingProfile_Balance ?? 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Raises the accounting transaction selected event.
        /// </summary>
        /// <param name="param">Parameter.</param>
        async void OnAccountingTransactionSelected(AccountingTransaction param)
        {
            if (IsBusy)
            {
                return;
            }
            try
            {
                IsBusy = true;
            }
            catch (Exception er)
            {
                Core.Exceptions.ExceptionHandler.HandleException(er);
            }
            finally
            {
                IsBusy = false;
            }
        }

        void OnApplySearch()
        {
            try
            {
                LoadData(forceRefresh: true);
            }
            catch (Exception er)
            {
                Core.Exceptions.ExceptionHandler.HandleException(er);
            }
        }

        void OnAccountingDateRangeTapped(AccountingDateRange param)
        {
            // Taps are ignored while IsBusy is set, which includes any running load.
            if (IsBusy)
            {
                return;
            }
            try
            {
                // Tapping the range already selected does nothing; a different range is stored and
                // the list reloads from page one.
                if (param != SelectedDateRange)
                {
                    SelectedDateRange = param;
                    OnApplySearch();
                }
            }
            catch (Exception er)
            {
                Core.Exceptions.ExceptionHandler.HandleException(er);
            }
        }
    }
}
