/*
 * Backs a pro-account settings screen for the outlet whose ID is held in App.SettingsService. The
 * constructor starts two fire-and-forget loads: outlet members and upcoming time-offs.
 * InitializeAsync then merges whatever navigation data arrives, either the outlet, a booking-item
 * list, a single booking item or a new time-off, into the bound collections. The commands invite
 * members by email, remove members or time-offs through a one-button action sheet, and open the
 * outlet, booking-item and time-off editors. Handlers share the IsBusy flag to ignore taps while
 * one is running, and use IsLoading around server calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;

using Gartevik.Core.Base;
using Gartevik.Core.Services;
using Gartevik.Core.Extensions;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class ProAccountSettingsViewModel : ViewModelBase
    {
        readonly ITenantOutletMemberService TenantOutletMemberService;
        readonly ITimeOffService TimeOffService;

        private ObservableCollection<TenantOutletMember> _members;
        private ObservableCollection<BookingItem> _bookingItems;
        private TenantOutlet _tenantOutlet;
        private ObservableCollection<TimeOff> _timeOffs;

        /// <summary>
        /// Passed as the second argument to GetByTenantOutlet when members are loaded.
        /// </summary>
        public const int PerPage = 10;

        #region Properties 

        public ObservableCollection<TenantOutletMember> Members
        {
            get { return _members; }
            set
            {
                _members = value;
                OnPropertyChanged("Members");
            }
        }

        /// <summary>
        /// These are expression-bodied properties, so each read of a property builds a new Command
        /// instance that wraps the matching handler.
        /// </summary>
        public ICommand CommandInviteMember => new Command(() => OnInviteMember());
        public ICommand CommandMemberTapped => new Command<TenantOutletMember>((TenantOutletMember param) => OnMemberTapped(param));
        public ICommand CommandBookingItemTapped => new Command<BookingItem>((BookingItem param) => OnBookingItemTapped(param));
        public ICommand CommandTimeOffTapped => new Command<TimeOff>((TimeOff param) => OnTimeOffTapped(param));
        public ICommand CommandEditAccountInfo => new Command(() => OnEditAccountInfo());
        public ICommand CommandAddNewService => new Command(() => OnAddNewService());
        public ICommand CommandAddNewTimeOff => new Command(() => OnAddNewTimeOff());

        /// <summary>
        /// This is read straight from settings on every get. Nothing in this class raises a change
        /// notification for it.
        /// </summary>
        public bool IsPrivate
        {
            get
            {
                return App.SettingsService.Pro_CurrentTenantOutletIsPrivate;
            }
        }

        public TenantOutlet TenantOutlet
        {
            get { return _tenantOutlet; }
            set
            {
                _tenantOutlet = value;
                OnPropertyChanged("TenantOutlet");
            }
        }

        public ObservableCollection<BookingItem> BookingItems
        {
            get { return _bookingItems; }
            set
            {
                _bookingItems = value;
                OnPropertyChanged("BookingItems");
            }
        }
        
        public ObservableCollection<TimeOff> TimeOffs
        {
            get { return _timeOffs; }
            set
            {
                _timeOffs = value;
                OnPropertyChanged("TimeOffs");
            }
        }
        #endregion

        #region Constructors 

        /// <summary>
        /// Both loads are async void. The constructor returns before either finishes, and each load
        /// catches its own exceptions, so this try only covers service resolution and the
        /// synchronous start of the loads.
        /// </summary>
        public ProAccountSettingsViewModel(INavigationService navigationService) : base(navigationService)
        {
            try
            {
                TenantOutletMemberService = ViewModelLocator.Resolve<ITenantOutletMemberService>();
                TimeOffService = ViewModelLocator.Resolve<ITimeOffService>();
                LoadTenantOutletMembers();
                LoadTimeOffs();
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }

        /// <summary>
        /// Each type test is independent, so the result depends on the runtime type of
        /// navigationData. A single BookingItem goes into the existing BookingItems through
        /// AddOrReplace, so a list must have been received earlier for that collection to be
        /// non-null.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                if (navigationData is TenantOutlet tenantOutlet)
                {
                    TenantOutlet = tenantOutlet;
                }

                if (navigationData is List<BookingItem> bookingItems)
                {
                    BookingItems = new ObservableCollection<BookingItem>(bookingItems);
                }

                if (navigationData is BookingItem bookingItem)
                {
                    BookingItems.AddOrReplace(bookingItem);
                }

                // TimeOffs may still be null here, because LoadTimeOffs leaves it untouched when
                // the service returns null.
                if (navigationData is TimeOff timeOff)
                {
                    if(TimeOffs == null)
                    {
                        TimeOffs = new ObservableCollection<TimeOff>();
                    }
                    var list = TimeOffs.ToList();
                    list.Add(timeOff);
                    // The list is re-sorted by StartAt so the new entry lands in date order. For
                    // example, existing starts on days 3 and 10 plus a new one on day 5 give 3, 5,
                    // 10. OrderBy is stable, so on equal StartAt the existing entries stay ahead
                    // of the new one. Wrapping the result in a new collection makes the setter
                    // raise a change notification for the whole list.
                    list = list.OrderBy(x => x.StartAt).ToList();
                    TimeOffs = new ObservableCollection<TimeOff>(list);
                }
                await base.InitializeAsync(navigationData);
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }
        #endregion

        #region Private methods 

        /// <summary>
        /// Results arrive after an await and replace Members through its setter. The method is also
        /// called again after a successful invitation to refresh the list.
        /// </summary>
        private async void LoadTenantOutletMembers()
        {
            try
            {
                var members = await TenantOutletMemberService.GetByTenantOutlet(App.SettingsService.Pro_CurrentTenantOutletID, PerPage);
                // The empty collection is assigned first so Members is non-null even when the
                // service returns null.
                Members = new ObservableCollection<TenantOutletMember>();
                if (members != null)
                {
                    // Entries are sorted by invitation ID descending, then by mapping ID
                    // ascending. For example, invitation IDs 7, 0, 3 come out as 7, 3, 0, and
                    // members sharing an invitation ID are ordered by mapping ID.
                    Members = new ObservableCollection<TenantOutletMember>(members.OrderByDescending(x => x.TenantOutletConsumerInvitationID).ThenBy(x => x.TenantOutletConsumerMappingID));
                }
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }

        }

        private async void LoadTimeOffs()
        {
            try
            {
                // When the service returns null, the previous TimeOffs value is kept.
                var timeOffs = await ViewModelLocator.Resolve<ITimeOffService>().GetUpcomingAsync(App.SettingsService.Pro_CurrentTenantOutletID);
                if (timeOffs != null)
                {
                    TimeOffs = new ObservableCollection<TimeOff>(timeOffs);
                }
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }

        }

        /// <summary>
        /// A null or empty prompt result means the dialog was cancelled or left blank, so nothing
        /// else happens. Only text that passes IsValidEmail is sent.
        /// </summary>
        private async void OnInviteMember()
        {
            if (IsBusy)
            {
                return;
            }
            try
            {
                IsBusy = true;

                string actionResult = await CoreMessageDialog.PromptStringAsync(Translator.Translate("MSG_InviteMemberInputEmail"), Translator.Translate("MSG_InviteMemberInputEmail_Title"), Translator.Translate("BTN_Send"), Translator.Translate("BTN_Cancel"));
                if (!string.IsNullOrEmpty(actionResult))
                {
                    if (actionResult.IsValidEmail())
                    {
                        await SendInvitation(actionResult);
                    }
                    else
                    {
                        MessageDialog.Toast(Translator.Translate("MSG_InvalidEmail"));
                    }
                }
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
            finally { IsBusy = false; }
        }

        /// <summary>
        /// A fresh GUID is generated on every call, including the confirmed retry. The result flags
        /// are checked in a fixed order: success, invalid licence, invalid tenant, already
        /// assigned, already invited. Only the first one that matches produces a toast. A null
        /// result shows nothing.
        /// </summary>
        private async Task SendInvitation(string email, bool confirmDuplicateInvitation = false)
        {

            try
            {
                IsLoading = true;
                TenantOutletMember member = new TenantOutletMember
                {
                    ActionConsumerID = App.SettingsService.ConsumerID,
                    Consumer_Email = email,
                    GUID = Guid.NewGuid(),
                    TenantOutletID = App.SettingsService.Pro_CurrentTenantOutletID,
                    ConfirmDuplicateInvitation = confirmDuplicateInvitation
                };

                TenantOutletMemberApiResult apiResult = await TenantOutletMemberService.InsertInvitation(member);

                if (apiResult != null)
                {
                    if (apiResult.IsSuccessful)
                    {
                        string toastMessage = "";
                        // A positive ConsumerID selects the member-added message with the returned
                        // Consumer_Name in place of [member]. Zero or a negative value selects the
                        // invited message with the entered email in place of [email].
                        if (apiResult.ConsumerID > 0)
                        {
                            toastMessage = Translator.Translate("MSG_MemberAddedSuccess").Replace("[member]", apiResult.Consumer_Name);
                        }
                        else
                        {
                            toastMessage = Translator.Translate("MSG_MemberInvitedSuccess").Replace("[email]", email);
                        }
                        MessageDialog.Toast(toastMessage);
                        LoadTenantOutletMembers();
                        return;
                    }

                    if (apiResult.InvalidLicence)
                    {
                        MessageDialog.Toast(Translator.Translate("MSG_InvalidLicence"));
                        return;
                    }

                    if (apiResult.InvalidTenant)
                    {
                        MessageDialog.Toast(Translator.Translate("MSG_InvalidTenant"));
                        return;
                    }

                    if (apiResult.AlreadyAssigned)
                    {
                        MessageDialog.Toast(Translator.Translate("MSG_MemberAlreadyAssigned"));
                        return;
                    }

                    // If the user confirms, the method calls itself with
                    // confirmDuplicateInvitation set to true. The inner call's finally clears
                    // IsLoading before the outer one does.
                    if (apiResult.AlreadyInvited)
                    {
                        if (await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_MemberAlreadyInvited"), Translator.Translate("MSG_MemberAlreadyInvited_Title"), Translator.Translate("Yes"), Translator.Translate("Cancel")))
                        {
                            await SendInvitation(email, true);
                        }
                    }
                }

            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
            finally { IsLoading = false; }
        }

        private async void OnMemberTapped(TenantOutletMember param)
        {

            if (IsBusy || param == null)
            {
                return;
            }

            try
            {
                IsBusy = true;

                var buttons = new List<string>();
                // The button label shows Consumer_Name when IsMember is true and Consumer_Email
                // otherwise.
                buttons.Add(Translator.Translate("BTN_RemoveMember").Replace("[name]", param.IsMember ? param.Consumer_Name : param.Consumer_Email));
                // The sheet has exactly one button. Any result that does not equal that label,
                // including null on dismissal, is ignored.
                string actionResult = await CoreMessageDialog.ActionSheetAsync("", "", "", buttons.ToArray());
                if (actionResult != null)
                {
                    var res = buttons.Where(x => x == actionResult).FirstOrDefault();
                    if (res != null)
                    {
                        if (res == buttons[0])
                        {
                            IsLoading = true;
                            // The member is removed from the local collection, keyed by its GUID,
                            // only when the server response is non-null and reports IsDeleted.
                            // Otherwise the list stays as it was.
                            var deletedMember = await TenantOutletMemberService.Delete(param.GUID);
                            if (deletedMember != null)
                            {
                                if (deletedMember.IsDeleted)
                                {
                                    Members.Remove(param.GUID);
                                }                                   
                            }
                        }
                    }
                }
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
            finally
            {
                IsLoading = false;
            }

        }
        
        private async void OnBookingItemTapped(BookingItem param)
        {

            if (IsBusy || param == null)
            {
                return;
            }

            try
            {
                IsBusy = true;

                // IsAddNew false tells the editor to open the tapped item together with the
                // current outlet.
                await NavigateToAsync<ProBookingItemViewModel>(new ProBookingItemViewModelParameter
                {
                    BookingItem = param,
                    TenantOutlet = TenantOutlet,
                    IsAddNew = false
                });
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
            finally
            {
                IsLoading = false;
            }
        }
        
        private async void OnTimeOffTapped(TimeOff param)
        {

            if (IsBusy || param == null)
            {
                return;
            }

            try
            {
                IsBusy = true;

                var buttons = new List<string>();
                // The label replaces [timeOff] with the entry's Title. The action sheet then works
                // as it does for members: only an exact match with the single button triggers the
                // delete.
                buttons.Add(Translator.Translate("BTN_RemoveTimeOff").Replace("[timeOff]", param.Title));
                string actionResult = await CoreMessageDialog.ActionSheetAsync("", "", "", buttons.ToArray());
                if (actionResult != null)
                {
                    var res = buttons.Where(x => x == actionResult).FirstOrDefault();
                    if (res != null && res == buttons[0])
                    {
                        IsLoading = true;
                        // The entry is removed from TimeOffs by GUID only when the server response
                        // reports IsDeleted.
                        var deletedTimeOff = await TimeOffService.Delete(param.GUID);
                        if (deletedTimeOff != null)
                        {
                            if (deletedTimeOff.IsDeleted)
                            {
                                TimeOffs.Remove(param.GUID);
                            }
                        }
                    }
                }
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
            finally
            {
                IsLoading = false;
            }
        }

        private async void OnEditAccountInfo()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                // The editor receives the result of TenantOutlet.Clone(), not the held instance.
                // If TenantOutlet is still null, the call throws and the exception goes to the
                // handler.
                await NavigateToAsync<ProTenantOutletViewModel>(TenantOutlet.Clone());
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
            finally { IsBusy = false; }
        }

        private async void OnAddNewService()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                // IsAddNew true with no BookingItem opens the editor for a new service under the
                // current outlet.
                await NavigateToAsync<ProBookingItemViewModel>(new ProBookingItemViewModelParameter { TenantOutlet = TenantOutlet, IsAddNew = true });
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
            finally { IsBusy = false; }
        }

        private async void OnAddNewTimeOff()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                // The time-off editor is opened in add mode for the current outlet.
                await NavigateToAsync<ProTimeOffViewModel>(new ProTimeOffViewModelParameter { IsAddNew = true, TenantOutlet = TenantOutlet });
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
            finally { IsBusy = false; }
        }
        #endregion
    }
}
