/*
 * Keeps a paged inbox of notifications. RefreshData fetches pages of 30 from the notification
 * service into Notifications and advances BookingPage after each non-null result. A forced refresh
 * restarts at page 1 with an empty collection. Loads start in five cases: when the view appears
 * with an empty list, when it is navigated to with true, on the refresh command, on load-more, and
 * after mark-all-as-read. Each of these goes through the IsBusy guard in RefreshData, so a request
 * that arrives during another load is dropped, not queued.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Models;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class AlertListViewModel : ViewModelBase
    {
        private readonly IMobileNotificationService MobileNotificationService;
        /// <summary>
        /// This is the value RemainingItemsThreshold takes while more pages may remain. It becomes
        /// -1 once a short page shows that the end has been reached.
        /// </summary>
        public const int DefaultRemainingItemsThreshold = 5;
        public const int PerPage = 30;
        #region PROPERTIES
        ObservableCollection<MobileNotification> _notifications;
        public ObservableCollection<MobileNotification> Notifications
        {
            get { return _notifications; }
            set
            {
                _notifications = value;
                OnPropertyChanged(nameof(Notifications));
            }
        }
        /// <summary>
        /// The next page number to request, counted from 1. A forced refresh resets it, and each
        /// non-null result increments it.
        /// </summary>
        public int BookingPage { get; set; }
        int _remainingItemsThreshold;
        public int RemainingItemsThreshold
        {
            get { return _remainingItemsThreshold; }
            set
            {
                _remainingItemsThreshold = value;
                OnPropertyChanged(nameof(RemainingItemsThreshold));
            }
        }
        bool _isRefreshingNotifications;
        public bool IsRefreshingNotifications
        {
            get { return _isRefreshingNotifications; }
            set
            {
                _isRefreshingNotifications = value;
                OnPropertyChanged(nameof(IsRefreshingNotifications));
            }
        }
        #endregion


        #region INITIALIZATION
        public AlertListViewModel(INavigationService navigationService,
                                  IMobileNotificationService mobileNotificationService) : base(navigationService)
        {
            try
            {
                this.MobileNotificationService = mobileNotificationService;
                this.Notifications = null;
                this.RemainingItemsThreshold = -1;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Only a boolean true starts a load here. With false or any other data, loading is
                // left to OnViewAppearing.
                if (navigationData is bool forceRefresh)
                {
                    if (forceRefresh)
                    {
                        RefreshData(true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return base.InitializeAsync(navigationData);
        }

        public async void RefreshData(bool forceRefresh = false)
        {
            // A call made while a load is running returns at once, so even a forced refresh is
            // dropped.
            if (IsBusy) return;
            try
            {
                this.IsBusy = true;

                if (forceRefresh)
                {
                    this.BookingPage = 1;
                    this.RemainingItemsThreshold = -1;
                    this.Notifications = new ObservableCollection<MobileNotification>();
                }

                var result = await MobileNotificationService.GetInboxLiveAsync(PerPage, this.BookingPage);
                if (result != null)
                {
                    // Example: a full page of 30 sets the threshold to 5 and moves BookingPage
                    // from 1 to 2. A following page of 12 sets it to -1, which marks the end.
                    if (result.Count < PerPage)
                        this.RemainingItemsThreshold = -1;
                    else
                        this.RemainingItemsThreshold = DefaultRemainingItemsThreshold;

                    // The page advances for any non-null result, including an empty one.
                    BookingPage++;
                    foreach (var item in result)
                    {
                        this.Notifications.AddOrReplace(item);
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
                // Both flags are cleared on every exit, whether the load succeeded or failed.
                this.IsRefreshingNotifications = false;
            }
        }
        #endregion


        #region COMMANDS
        /// <summary>
        /// The tapped notification object itself is passed on, so the detail page uses it directly
        /// and marks it read without another fetch.
        /// </summary>
        public ICommand CommandNotificationSelected => new Command<MobileNotification>(async (param) =>
        {
            OnNotificationSelected(param);
        });

        public ICommand CommandRefresh => new Command(async () =>
        {
            this.RefreshData(true);
        });

        public ICommand CommandLoadMore => new Command(async () =>
        {
            try
            {
                // Load-more is ignored until at least one full page of 30 items is present. After
                // a short first page there is nothing further to fetch.
                if (Notifications == null || Notifications.Count < PerPage)
                    return;

                this.RefreshData(false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        });

        public ICommand CommandMarkAllAsRead => new Command(async () =>
        {
            this.OnMarkAllAsRead();
        });
        #endregion


        #region COMMAND HANDLING
        private async void OnNotificationSelected(MobileNotification param)
        {
            if (IsBusy) return;
            try
            {
                this.IsBusy = true;

                await this.NavigateToAsync<AlertDetailViewModel>(param);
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

        private async void OnMarkAllAsRead()
        {
            if (IsBusy) return;
            try
            {
                this.IsLoading = true;

                // Once the server has marked everything read, the list is reloaded from page 1 so
                // the read states shown come from the server.
                await MobileNotificationService.MarkAllAsRead();

                this.IsLoading = false;
                this.RefreshData(true);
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
        #endregion

        public override void OnViewAppearing()
        {
            try
            {
                // A fetch happens on appearance only when the list is unloaded or empty. When the
                // page appears again, the existing items are kept.
                if (this.Notifications == null || Notifications.Count == 0)
                    this.RefreshData(true);
            }
            catch (Exception ex)
            {
                // Logged and rethrown, unlike the handlers above.
                ExceptionHandler.LogException(ex);
                throw;
            }
        }
    }
}
