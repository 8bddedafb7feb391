/*
 * Drives the screen for one community: creating it, editing and saving its details, and inviting,
 * listing and removing members, plus listing its upcoming events. InitializeAsync picks New or
 * View mode from a CommunityViewModelParameter, and LoadCommunity then fills Members and Events
 * from the community service and the generic search service. The command handlers share the IsBusy
 * and IsLoading flags. Each handler returns early while busy, so only one runs at a time. Saving
 * and discarding swap Community for the record returned by the service and go back to View mode.
 * Inviting and removing members refresh or edit Members in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Exceptions = Gartevik.Core.Exceptions;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class CommunityViewModel : ViewModelBase
    {
        #region Variables
        /// <summary>
        /// Drives which layout the view shows: New for an unsaved community, View after loading or
        /// saving, and Edit after the edit command.
        /// </summary>
        private ScreenMode _screenMode;
        #endregion

        #region Services
        private readonly ICommunityService _communityService;
        #endregion

        #region Properties

        private Community _community;
        private ObservableCollection<CommunityMember> _members;
        private ObservableCollection<Event> _events;

        public ScreenMode ScreenMode
        {
            get => _screenMode;
            set { _screenMode = value; OnPropertyChanged(); }
        }
        public Community Community
        {
            get => _community;
            set { _community = value; OnPropertyChanged(); }
        }
        public ObservableCollection<CommunityMember> Members
        {
            get => _members;
            // IsAdministrator is computed from Members, so replacing the collection also raises
            // its change notification to refresh bindings that depend on it.
            set { _members = value; OnPropertyChanged(); OnPropertyChanged("IsAdministrator"); }
        }
        public ObservableCollection<Event> Events
        {
            get => _events;
            set { _events = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// True only when Members holds an entry whose ConsumerID matches the signed-in consumer
        /// from settings and whose IsAdministrator is true. A null Members, as before loading
        /// finishes, yields false.
        /// </summary>
        public bool IsAdministrator {
            get {
                if (Members != null) {
                    if (Members.Where(x => x.ConsumerID == App.SettingsService.ConsumerID && x.IsAdministrator == true).Any()) {
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// The tap commands pass the tapped CommunityMember or Event through as the handler's
        /// parameter.
        /// </summary>
        public ICommand CommandSaveCommunity => new Xamarin.Forms.Command(() => OnSaveCommunity());
        public ICommand CommandDiscardCommunity => new Xamarin.Forms.Command(() => OnDiscardCommunity());
        public ICommand CommandInviteMember => new Xamarin.Forms.Command(() => OnInviteMember());
        public ICommand CommandMemberTapped => new Xamarin.Forms.Command<CommunityMember>((CommunityMember param) => OnMemberTapped(param));
        public ICommand CommandEditCommunityInfo => new Xamarin.Forms.Command(() => OnEditCommunityInfoTapped());
        public ICommand CommandEventTapped => new Xamarin.Forms.Command<Event>((Event param) => OnEventTapped(param));
        public ICommand CommandNewEventTapped => new Xamarin.Forms.Command(() => OnNewEventTapped());
        #endregion

        #region Constructor
        public CommunityViewModel(INavigationService navigationService, ICommunityService communityService) : base(navigationService)
        {
            try
            {
                _communityService = communityService;
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        public async override Task InitializeAsync(object navigationData)
        {
            try
            {
                await base.InitializeAsync(navigationData);

                // Any other navigation data leaves the view model untouched. For a new community
                // the empty Community has no ID, so nothing is loaded.
                if (navigationData is CommunityViewModelParameter parameter) {
                    if (parameter.IsNew) {
                        ScreenMode = ScreenMode.New;
                        Community = new Community();
                    } else {
                        ScreenMode = ScreenMode.View;
                        // Existing communities start read-only and load their members and events
                        // from the passed community's ID.
                        Community = parameter.Community;
                        LoadCommunity();
                    }
                }
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
        }
        #endregion

        #region Events
        private void OnEditCommunityInfoTapped() {
            if (IsBusy) {
                return;
            }

            try {
                ScreenMode = ScreenMode.Edit;
            }
            catch (Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        private async void OnSaveCommunity() {
            if (IsBusy) {
                return;
            }

            try {
                // IsLoading sets IsBusy too, so the IsBusy guard blocks a second tap while the
                // insert is pending.
                IsLoading = true;

                // Save always goes through Insert, in New and Edit mode alike. The returned
                // community replaces the local one so it carries the server-assigned ID that the
                // loads below need.
                var actionResult = await _communityService.Insert(Community);

                // A null result keeps the current mode and the user's unsaved input on screen.
                if (actionResult != null) {
                    Community = actionResult;
                    ScreenMode = ScreenMode.View;

                    LoadCommunity();
                }

            } catch (Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            } finally {
                IsLoading = false;
            }
        }

        private async void OnDiscardCommunity() {
            if (IsBusy) {
                return;
            }

            try {
                IsBusy = true;

                // New community
                if (ScreenMode == ScreenMode.New) {
                    await GoBackAsync();
                } else {
                    // Re-fetching the stored record throws away in-memory edits. If the fetch
                    // returns null, the screen stays in Edit mode.
                    var communityRetrieved = await _communityService.GetRecord(Community.ID);

                    if (communityRetrieved != null) {
                        Community = communityRetrieved;
                        ScreenMode = ScreenMode.View;
                    }
                }
            }
            catch (Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally {
                IsBusy = false;
            }
        }

        private async void OnInviteMember() {
            if (IsBusy) {
                return;
            }

            try {
                IsBusy = true;

                var promptStringResult = await CoreMessageDialog.PromptStringAsync(Translator.Translate("MSG_InviteMemberInputEmail"), Translator.Translate("MSG_InviteMemberInputEmail_Title"), Translator.Translate("BTN_Send"),
                    Translator.Translate("BTN_Cancel"));

                // An empty result covers both Cancel and an empty entry, and no invitation is
                // sent. After the invalid-email toast, the early return still runs the finally
                // block that clears IsBusy.
                if (!string.IsNullOrEmpty(promptStringResult)) {
                    if (!(promptStringResult.IsValidEmail())) {
                        MessageDialog.Toast(Translator.Translate("MSG_InvalidEmail"));
                        return;
                    }

                    await SendInvitation(promptStringResult);
                }
            }
            catch (Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally {
                IsBusy = false;
            }
        }

        private async void OnMemberTapped(CommunityMember param) {
            // Only administrators get the remove action. Non-admin taps and null parameters are
            // ignored.
            if (IsBusy || param == null || !IsAdministrator) {
                return;
            }

            try {
                IsBusy = true;

                List<string> actionOptions = new List<string>();
                // The label names the person by Consumer_Name when IsMember is set; otherwise it
                // uses the invited email, since a pending invitee may have no name.
                actionOptions.Add(Translator.Translate("BTN_RemoveMember").Replace("[name]", param.IsMember ? param.Consumer_Name : param.Consumer_Email));

                var actionResult = await CoreMessageDialog.ActionSheetAsync("", "", "", actionOptions.ToArray());

                if (!string.IsNullOrEmpty(actionResult)) {
                    // The chosen text is matched back against the option list, so a result that is
                    // not one of the options, such as a cancel, falls through with no action.
                    var actionSelected = actionOptions.Where(x => x == actionResult).FirstOrDefault();

                    if (actionSelected != null) {
                        if (actionSelected == actionOptions[0]) {
                            IsLoading = true;

                            var deletedMember = await _communityService.Delete<CommunityMember>(param.GUID);

                            // The entry is dropped locally only when the service confirms
                            // IsDeleted. It is removed by GUID, so the list is not reloaded.
                            if (deletedMember != null && deletedMember.IsDeleted == true) {
                                Members.Remove(param.GUID);
                            }
                        }
                    }

                }
            }
            catch (Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally {
                // Resetting IsLoading resets IsBusy too.
                IsLoading = false;
            }
        }

        private async void OnEventTapped(Event param) {
            if(IsBusy) {
                return;
            }

            try {
                IsBusy = true;
                // The event page receives both the community and the tapped event so it can open
                // that event in view mode.
                await NavigateToAsync<EventViewModel>(new EventViewModelParameter {Community = this.Community, Event = param, IsNew = false });
            }
            catch (Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally {
                IsBusy = false;
            }
        }

        private async void OnNewEventTapped() {
            if(IsBusy) {
                return;
            }

            try {
                IsBusy = true;
                await NavigateToAsync<EventViewModel>(new EventViewModelParameter { Community = this.Community, IsNew = true });
            }
            catch(Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends one invitation and reports the outcome as a toast. The confirmDuplicateInvitation
        /// flag is sent with the request. Example: the first call gets AlreadyInvited, the user
        /// confirms, and the method calls itself with true; the nested call's finally clears
        /// IsLoading before the outer one does.
        /// </summary>
        private async Task SendInvitation(string email, bool confirmDuplicateInvitation = false) {
            try {

                IsLoading = true;

                // A fresh GUID identifies the new membership row before the server assigns any
                // other ID.
                CommunityMember memberToInsert = new CommunityMember() {
                    Consumer_Email = email,
                    GUID = Guid.NewGuid(),
                    CommunityID = Community.ID,
                    ConfirmDuplicateInvitation = confirmDuplicateInvitation
                };

                CommunityMemberApiResult actionResult = await _communityService.InsertInvitation(memberToInsert);
                if (actionResult != null) {
                    if (actionResult.IsSuccessful) {
                        string message = "";

                        // A positive ConsumerID means the email matched an existing account that
                        // was added directly. Otherwise only an email invitation was sent.
                        if (actionResult.ConsumerID != null && actionResult.ConsumerID > 0) {
                            message = Translator.Translate("MSG_MemberAddedSuccess").Replace("[member]", actionResult.Consumer_Name);
                        } else {
                            message = Translator.Translate("MSG_MemberInvitedSuccess").Replace("[email]", email);
                        }
                        MessageDialog.Toast(message);

                        // The member list is reloaded from the service so that the new row appears
                        // in server order.
                        LoadCommunityMembers();

                    } else if (actionResult.InvalidLicence) {
                        MessageDialog.Toast(Translator.Translate("MSG_InvalidLicence"));
                    } else if (actionResult.InvalidCommunity) {
                        MessageDialog.Toast(Translator.Translate("MSG_InvalidCommunity"));
                    } else if (actionResult.AlreadyAssigned) {
                        MessageDialog.Toast(Translator.Translate("MSG_MemberAlreadyAssigned"));
                    } else if (actionResult.AlreadyInvited) {
                        if (await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_MemberAlreadyInvited"), Translator.Translate("MSG_MemberAlreadyInvited_Title"),
                            Translator.Translate("Yes"), Translator.Translate("Cancel"))) {
                            await SendInvitation(email, true);
                        }
                    }
                }
            }
            catch (Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally {
                IsLoading = false;
            }
        }

        #endregion

        #region Load Data
        /// <summary>
        /// Starts both loads without awaiting them, so they run at the same time and each sets its
        /// own collection when it finishes. Exceptions raised before the first await are logged
        /// here and rethrown to the caller's handler.
        /// </summary>
        private void LoadCommunity() {
            try {
                LoadCommunityMembers();
                LoadUpcomingEvents();
            } catch(Exception ex) {
                Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        private async void LoadCommunityMembers() {
            try {
                // Without a saved ID there is nothing to query, and Members keeps its previous
                // value.
                if(Community != null && Community.ID > 0) {
                    var communityMembers = await _communityService.GetMembers(Community.ID);

                    // Members is reset to an empty collection first, so a null service result
                    // shows an empty list instead of stale members.
                    Members = new ObservableCollection<CommunityMember>();

                    if(communityMembers != null) {
                        // Sorted by CommunityConsumerInvitationID descending, then
                        // CommunityConsumerMappingID ascending. For example, invitation IDs 9, 4
                        // and 0 appear in that order, and members sharing an invitation ID are
                        // ordered by mapping ID.
                        Members = new ObservableCollection<CommunityMember>(communityMembers.OrderByDescending(x => x.CommunityConsumerInvitationID)
                        .ThenBy(x => x.CommunityConsumerMappingID));
                    }
                }
            }
            catch (Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
        }
        private async void LoadUpcomingEvents() {
            try{
                // Builds a search filter such as
                // "(CommunityID:equals:42):and:(EndAt:greater_than:<now>)". This keeps events of
                // this community that have not yet ended, including ones already in progress.
                string parametersFilter = $"({nameof(Event.CommunityID)}:equals:{Community.ID})" + ":and:" +
                    $"(EndAt:greater_than:{DateTimeOffset.Now.ToHttpParameterDateTime(true)})";
                var events = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<Event>(parametersFilter);

                Events = new ObservableCollection<Event>();

                if (events != null) {
                    // Upcoming events are shown soonest-starting first.
                    Events = new ObservableCollection<Event>(events.OrderBy(x => x.StartAt));
                }
            }
            catch(Exception ex) {
                Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

    }

    /// <summary>
    /// Passed as navigation data to CommunityViewModel. When IsNew is true, Community is ignored
    /// and a blank one is created.
    /// </summary>
    public class CommunityViewModelParameter {
        public bool IsNew { get; set; }
        public Community Community { get; set; }
    }

}
