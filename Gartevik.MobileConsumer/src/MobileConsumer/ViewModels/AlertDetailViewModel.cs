/*
 * Shows one notification and marks it read on the server. Navigation data is either a full
 * MobileNotification, which is used as is, or a Guid, which is fetched first and then passed to
 * the same read step. Both run as fire-and-forget async void calls, so InitializeAsync returns
 * before they finish. When the notification has an action, the tap command switches on its
 * transaction type ID and opens either the linked booking or the linked article.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class AlertDetailViewModel : ViewModelBase
    {

        #region PROPERTIES
        MobileNotification _notification;
        public MobileNotification Notification
        {
            get { return _notification; }
            set
            {
                _notification = value;
                OnPropertyChanged(nameof(Notification));
            }
        }
        #endregion

        #region INITIALIZATION
        /// <summary>
        /// Failures in this body are handled here and not rethrown.
        /// </summary>
        public AlertDetailViewModel(INavigationService navigationService) : base(navigationService)
        {
            try
            {
                this.Notification = null;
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
                // Any other kind of navigation data is ignored and leaves Notification null, so
                // the action command does nothing.
                if (navigationData is MobileNotification notification)
                    this.ReadNotification(notification);
                
                if (navigationData is Guid guid)
                    this.LoadNotificationDetail(guid);

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and rethrown to the caller, unlike the helpers below,
                // which handle their own.
                ExceptionHandler.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Only an unread notification causes a server call, which sends a read record linking the
        /// current consumer to the notification detail ID. The local IsRead and DateRead change
        /// only when Insert returns a non-null result, so a null result leaves the item shown as
        /// unread.
        /// </summary>
        private async void ReadNotification(MobileNotification not)
        {
            try
            {
                this.Notification = not;
                if (!Notification.IsRead)
                {
                    MobileNotificationRead Read = new MobileNotificationRead()
                    {
                        ConsumerID = App.SettingsService.ConsumerID,
                        MobileNotificationDetailID = not.MobileNotificationDetailID
                    };
                    var save = await ViewModelLocator.Resolve<IMobileNotificationReadService>().Insert(Read);
                    if (save != null)
                    {
                        Notification.IsRead = true;
                        Notification.DateRead = DateTimeOffset.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void LoadNotificationDetail(Guid guid)
        {
            try
            {
                // IsLoading covers only the fetch. ReadNotification is not awaited, so the finally
                // clears the flag while the read insert may still be running.
                this.IsLoading = true;
                var result = await ViewModelLocator.Resolve<IMobileNotificationService>().GetRecord(guid);
                // A null result leaves Notification as it was, which is null when arriving by
                // Guid.
                if (result != null)
                {
                    this.Notification = result;
                    this.ReadNotification(Notification);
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
        #endregion


        #region COMMANDS
        /// <summary>
        /// Each read of this property builds a new Command that wraps OnActionTapped.
        /// </summary>
        public ICommand CommandNotificationAction => new Command(() =>
        {
            this.OnActionTapped();
        });
        #endregion

        #region COMMAND HANDLING
        private async void OnActionTapped()
        {
            // The tap is ignored while busy, before a notification is present, or when HasAction
            // is false.
            if (IsBusy || Notification == null || !Notification.HasAction) return;
            try
            {
                this.IsLoading = true;
                // A type ID that matches neither case skips the switch, so the tap only sets and
                // clears IsLoading.
                switch (Notification.SystemTransactionTypeID.Value)
                {
                    case (int)CoreEnumerations.SystemTransactionType.BookingAccepted:
                        if (Notification.ItemGUID != null)
                        {
                            // Nothing happens when there is no ItemGUID or no booking is found for
                            // it. A found booking is passed to the detail page along with the
                            // current IsPro setting.
                            var resultBooking = await ViewModelLocator.Resolve<IBookingService>().GetRecord(Notification.ItemGUID.Value);
                            if (resultBooking != null)
                            {
                                BookingDetailViewModelParameter FilterParam = new BookingDetailViewModelParameter()
                                {
                                    Booking = resultBooking,
                                    IsPro = App.SettingsService.IsPro,
                                };
                                await this.NavigateToAsync<BookingDetailViewModel>(FilterParam);
                            }
                        }
                        break;

                    case (int)CoreEnumerations.SystemTransactionType.ArticleNewPost:
                        // A missing ItemID is sent as 0. Navigation happens only when the article
                        // lookup returns something.
                        var resultArticle = await ViewModelLocator.Resolve<IGenericService>().GetItemLiveAsync<Models.Article>(Notification.ItemID.GetValueOrDefault(0));
                        if(resultArticle != null)
                           await this.NavigateToAsync<ArticleDetailViewModel>(resultArticle);
                        break;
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
        #endregion
    }
}
