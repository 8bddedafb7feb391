/*
 * Drives the consumer app's community, event, article and alert screens end to end against the
 * ApiServerFixture backend, with a new one for each test, and checks both what the view models
 * show and which rows the server state holds afterwards. Each test signs in through OpenHome, then
 * reaches pages by executing view model commands through Tap, and picks up each new page with
 * Screen, which waits for the page to be on top of the shell's stack and makes it appear as a
 * renderer would. Prompts and action sheets are answered from the _answers queue through
 * MessagingCenter subscriptions made in the constructor, so an answer must be queued before the
 * tap that raises it. Dispose makes the open pages disappear, signs out and drops those
 * subscriptions before the fixture is freed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Base;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views;
using Gartevik.Models;
using Gartevik.Tests.Api;
using Gartevik.Tests.Views;
using GartevikApi;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Jobs
{
    /// <summary>
    /// Jobs 13 to 16 (communities, events, articles, alerts) signed in as alice@example.com on the
    /// app's shell, through its pages, view models and NavigationService, each test on a fresh
    /// backend replacement.
    /// </summary>
    [Collection(HeadlessPlatformCollection.Name)]
    public class CommunityContentJobTests : ApiTestBase, IDisposable
    {
        /// <summary>
        /// Kept so Dispose can release the fixture after the base class, since the public
        /// constructor creates it and nothing else holds it.
        /// </summary>
        private readonly ApiServerFixture _fixture;

        /// <summary>Answers for the prompts and action sheets in order; none left answers cancel.</summary>
        private readonly Queue<string> _answers = new Queue<string>();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fixture here; the
        /// private constructor lets that one instance reach both the base class and the field.
        /// </summary>
        public CommunityContentJobTests() : this(new ApiServerFixture())
        {
        }

        private CommunityContentJobTests(ApiServerFixture fixture) : base(fixture)
        {
            _fixture = fixture;
            // Registers the status bar style manager from PagesTests with the DependencyService,
            // so a resolve of IStatusBarStyleManager during the headless run finds an
            // implementation.
            DependencyService.Register<IStatusBarStyleManager, PagesTests.TestStatusBarStyleManager>();
            // Every action sheet from any page takes the next queued string, one answer per sheet;
            // an empty queue gives null. An answer queued for a sheet that never opens stays in
            // the queue, as the invitation test checks with Assert.Single.
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => sheet.SetResult(Answer()));
            // Prompts draw from the same queue as sheets, so all answers share one order: in Job
            // 13 the first answer goes to Home's add command and the later ones are the typed
            // invitation addresses.
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, prompt) => prompt.SetResult(Answer()));
        }

        /// <summary>The pages left open disappear, as they do when the app closes; signed out.</summary>
        public new void Dispose()
        {
            // Each page still on the shell's stack gets Disappearing inside Run, before the
            // sign-out below, so handlers tied to that event run while the session is still open.
            // Shell.Current is null when a test stopped before OpenHome, and then the list is
            // empty.
            Run(() =>
            {
                // ToList copies the stack first, so a Disappearing handler that changes the stack
                // does not break the loop; null entries are skipped because there is no page to
                // notify.
                foreach (var page in Shell.Current?.Navigation.NavigationStack.Where(p => p != null).ToList() ?? new List<Page>())
                {
                    page.SendDisappearing();
                }
            });
            // Signing out comes after the pages have disappeared and before the base class is
            // disposed.
            Settings.Logout();
            // Removing both subscriptions stops this instance's queue from answering prompts or
            // sheets raised after this test ends.
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            // The base class is disposed before the fixture it was given, the reverse of the order
            // of construction.
            base.Dispose();
            _fixture.Dispose();
        }

        #region Helpers

        /// <summary>
        /// Answers come out in the order they were queued; with none left, SetResult receives null.
        /// </summary>
        private string Answer() => _answers.Count > 0 ? _answers.Dequeue() : null;

        /// <summary>
        /// Resolved on every read rather than stored, so after a second sign-in through OpenHome
        /// the tests get the service that is current then.
        /// </summary>
        private static INavigationService Navigation => Resolve<INavigationService>();

        /// <summary>
        /// The last stack entry is the page pushed last; when that entry is null, the shell's
        /// current page stands in for it.
        /// </summary>
        private static Page TopPage => Shell.Current.Navigation.NavigationStack.Last() ?? Shell.Current.CurrentPage;

        /// <summary>
        /// Walks the logical tree depth first, each element before its children, through
        /// IElementController.LogicalChildren: Tree(page) yields the page, then its content, then
        /// that content's children in order.
        /// </summary>
        private static IEnumerable<Element> Tree(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        /// <summary>Whether the community page shows its row to invite a member.</summary>
        private static bool InviteRowShown => ((VisualElement)Tree(TopPage).OfType<Label>().Single(l => l.Text == Translator.Translate("LBL_InviteNewMember")).Parent).IsVisible;

        /// <summary>A tap on the page's button that shows the text (an icon).</summary>
        private static void TapButton(Page page, string text)
        {
            // Single throws when no button or more than one shows the text, so the icon text must
            // be unique on the page.
            var button = Tree(page).OfType<Button>().Single(b => b.Text == text);
            // The click goes through the button controller inside Run; the completed task only
            // fits the task-returning delegate that Run takes here.
            Run(() =>
            {
                ((IButtonController)button).SendClicked();
                return Task.CompletedTask;
            });
        }

        /// <summary>A tap on the element bound to the command.</summary>
        private static void Tap(System.Windows.Input.ICommand command, object parameter = null) => Run(() =>
        {
            // Execute only starts the command, so the tests follow each tap with WaitFor on its
            // visible effect instead of relying on Tap to finish the work.
            command.Execute(parameter);
            return Task.CompletedTask;
        });

        /// <summary>The renderer's part: the page joins the platform and appears.</summary>
        private static T Show<T>(Page page) where T : class
        {
            Run(() =>
            {
                // Set before SendAppearing, so the page already counts as attached to a platform
                // when its appearing handlers run.
                page.IsPlatformEnabled = true;
                page.SendAppearing();
                return Task.CompletedTask;
            });
            // The cast throws if the page binds to another type, so T must match the page's view
            // model.
            return (T)page.BindingContext;
        }

        /// <summary>Waits for page TPage on top and shows it.</summary>
        private static T Screen<TPage, T>() where TPage : Page where T : class
        {
            // TopPage is read again after the wait, so Show acts on the page that met the
            // condition.
            WaitFor(() => TopPage is TPage);
            return Show<T>(TopPage);
        }

        /// <summary>Signs in and opens the shell on Home, its page made as the shell renderer makes it.</summary>
        private static HomeViewModel OpenHome(string email = "alice@example.com", string pin = "1234")
        {
            // Runs before sign-in, so it acts on whatever the previous session left behind; the
            // invitation test needs OpenHome to work a second time for another user.
            ViewModelLocator.CleanupAll();
            Run(async () =>
            {
                // Both steps are awaited in order inside one Run, so the navigation service is
                // initialized only after sign-in completes.
                await SignInAsync(email, pin);
                await Navigation.InitializeAsync();
            });
            var shell = Shell.Current;
            // Shell item, section and content are reached through three CurrentItem steps, and
            // GetOrCreateContent builds the page as the shell renderer would; Show then makes it
            // appear and returns its HomeViewModel.
            var home = Show<HomeViewModel>((Page)((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent());
            // Home has loaded once it is idle and Communities has been set; OpenCommunity and the
            // Job tests read Communities right after this returns.
            WaitFor(() => !home.IsBusy && home.Communities != null);
            return home;
        }

        /// <summary>Opens a community from Home's list and waits for its members and events.</summary>
        private static CommunityViewModel OpenCommunity(string name, string email = "alice@example.com", string pin = "1234")
        {
            var home = OpenHome(email, pin);
            // Single throws unless exactly one community on Home has the name.
            Tap(home.CommandCommunitySelected, home.Communities.Single(c => c.Name == name));
            var community = Screen<CommunityView, CommunityViewModel>();
            // Both lists start as null, so once both are non-null each load has returned; an empty
            // list also counts.
            WaitFor(() => community.Members != null && community.Events != null);
            return community;
        }

        /// <summary>
        /// Stored rows of a table, filtered, with rows marked IsDeleted included, since the tests
        /// check that flag themselves; ToList reads the state on each call, so a WaitFor condition
        /// that uses Rows sees fresh data each time it is checked.
        /// </summary>
        private List<System.Text.Json.Nodes.JsonObject> Rows(string table, Func<System.Text.Json.Nodes.JsonObject, bool> where) =>
            Server.State.Rows(table).Where(where).ToList();

        #endregion

        #region Jobs

        /// <summary>
        /// Job 13: a new group from Home (refused without a name), saved with Alice as its
        /// administrator; a member invited by e-mail (a mistyped address refused) and removed.
        /// </summary>
        [Fact]
        public void Job13_A_new_community_is_saved_and_a_member_is_invited_and_removed() => Run(() =>
        {
            // Alice signs in through the default arguments.
            var home = OpenHome();
            // The answer is queued before the tap that asks for it; Home's add command then opens
            // a community page in New mode.
            _answers.Enqueue(Translator.Translate("PAGE_NewGroup"));
            Tap(home.CommandAddNew);
            var community = Screen<CommunityView, CommunityViewModel>();
            Assert.Equal(ScreenMode.New, community.ScreenMode);

            // The first save has no name: the server's refusal shows as a "BadRequest" toast, and
            // the page stays in New mode.
            Tap(community.CommandSaveCommunity);
            WaitFor(() => Toasts.Count == 1);
            Assert.Equal((ScreenMode.New, "BadRequest"), (community.ScreenMode, Toasts[0]));

            community.Community.Name = "Padel friends";
            community.Community.Description = "Saturday games.";
            Tap(community.CommandSaveCommunity);
            // The save has succeeded once the page switches to View and the member list holds one
            // entry, the creator.
            WaitFor(() => community.ScreenMode == ScreenMode.View && community.Members?.Count == 1);
            Assert.True(community.IsAdministrator);
            int id = community.Community.ID;
            var stored = Server.State.ById("Community", id);
            // CreatedBy 1 is Alice's consumer ID, the same ID the other tests filter on.
            Assert.Equal(("Padel friends", "Saturday games.", 1), (stored.Str("Name"), stored.Str("Description"), stored.Int("CreatedBy")));

            // An address with no at sign gives a second toast and adds no member.
            _answers.Enqueue("bruno.example.com");
            Tap(community.CommandInviteMember);
            WaitFor(() => Toasts.Count == 2);
            _answers.Enqueue("bruno@example.com");
            Tap(community.CommandInviteMember);
            WaitFor(() => community.Members.Count == 2);
            // Skip(1) leaves out the earlier BadRequest toast; the success message has its
            // [member] placeholder replaced by the new member's name.
            Assert.Equal(new[] { Translator.Translate("MSG_InvalidEmail"), Translator.Translate("MSG_MemberAddedSuccess").Replace("[member]", "Bruno Costa") }, Toasts.Skip(1));
            Assert.Equal(new[] { "Alice Martin", "Bruno Costa" }, community.Members.Select(m => m.Consumer_Name));

            // The member row's action sheet is answered with the remove entry; ConsumerID 2 is
            // Bruno here.
            _answers.Enqueue(Translator.Translate("BTN_RemoveMember"));
            Tap(community.CommandMemberTapped, community.Members.Single(m => m.ConsumerID == 2));
            WaitFor(() => community.Members.Count == 1);
            // Removal marks the membership row IsDeleted instead of deleting it, so exactly one
            // row is still found.
            Assert.True(Rows("CommunityMember", m => m.Int("CommunityID") == id && m.Int("ConsumerID") == 2).Single().Is("IsDeleted"));
        });

        /// <summary>
        /// Job 14: from the upcoming events of Harbour runners, a new public event with five seats;
        /// going takes a seat and lists Alice as going, not going gives it back; an edit makes it
        /// private.
        /// </summary>
        [Fact]
        public void Job14_A_community_event_is_created_attended_and_made_private() => Run(() =>
        {
            var community = OpenCommunity("Harbour runners");
            // Harbour runners starts with one upcoming event on the backend.
            Assert.Equal(new[] { "Harbour 10k run" }, community.Events.Select(e => e.Name));

            Tap(community.CommandNewEventTapped);
            var ev = Screen<EventView, EventViewModel>();
            // A new event takes the community's name and the signed-in consumer as its contact.
            Assert.Equal((ScreenMode.New, "Harbour runners", "Alice Martin"), (ev.ScreenMode, ev.Event.Community_Name, ev.Event.ContactName));
            ev.Event.Name = "Lighthouse relay";
            ev.Event.TotalSeats = 5;
            // The privacy command's parameter becomes SystemPrivacyID: 1 here is stored as 1, and
            // 2 in the later edit as 2.
            Tap(ev.CommandPrivacyTapped, 1);
            Tap(ev.CommandSaveTapped);
            WaitFor(() => ev.ScreenMode == ScreenMode.View);
            int id = ev.Event.ID;
            var stored = Server.State.ById("Event", id);
            // CommunityID 1 is Harbour runners, the ID the invitation test also filters on.
            Assert.Equal(("Lighthouse relay", 1, 1, 5), (stored.Str("Name"), stored.Int("CommunityID"), stored.Int("SystemPrivacyID"), stored.Int("TotalSeats")));

            Tap(ev.CommandGoingTapped);
            WaitFor(() => ev.ListGoing?.Count == 1);
            // Five seats less Alice's one leaves 4.
            Assert.Equal((4, "Alice Martin", true), (ev.Event.AvailableSeats, ev.ListGoing[0].ContactName, ev.CurrentUserAttendance.IsAttending));
            Tap(ev.CommandNotGoingTapped);
            WaitFor(() => ev.ListNotGoing?.Count == 1);
            // Not going gives the seat back (4 to 5) and empties the going list; the attendance
            // row stays, with IsAttending false.
            Assert.Equal((5, 0), (ev.Event.AvailableSeats, ev.ListGoing.Count));
            Assert.False(Rows("EventAttendance", a => a.Int("EventID") == id).Single().Is("IsAttending"));

            // Edit, privacy 2, save: the wait covers both the mode and the privacy value the page
            // shows after saving.
            Tap(ev.CommandEditEventInfo);
            Tap(ev.CommandPrivacyTapped, 2);
            Tap(ev.CommandSaveTapped);
            WaitFor(() => ev.ScreenMode == ScreenMode.View && ev.Event.SystemPrivacyID == 2);
            Assert.Equal(2, Server.State.ById("Event", id).Int("SystemPrivacyID"));
        });

        /// <summary>
        /// Job 15: the posted articles newest first (the draft is not listed); the first, opened,
        /// is marked read, liked and unliked; a comment is added (an empty one is not sent) and
        /// deleted after the confirmation.
        /// </summary>
        [Fact]
        public void Job15_An_article_from_the_list_is_read_liked_and_commented() => Run(() =>
        {
            OpenHome();
            // The article list page is created and shown directly over Home rather than reached by
            // navigation.
            var list = Show<QueryArticleViewModel>(new QueryArticleView());
            // Two posted articles are listed; the draft named in the summary is not among them.
            WaitFor(() => list.Articles?.Count == 2 && !list.IsBusy);
            Assert.Equal(new[] { "New padel courts open", "Summer opening hours" }, list.Articles.Select(a => a.Title));

            Tap(list.CommandArticleSelected, list.Articles[0]);
            var article = Screen<ArticleDetailView, ArticleDetailViewModel>();
            // Opening article 1 records a read row for consumer 1; the wait covers that server
            // write as well as the load of reactions.
            WaitFor(() => article.SelfUserReactions != null && Rows("UserArticleRead", r => r.Int("ArticleID") == 1 && r.Int("ConsumerID") == 1).Count == 1);
            Assert.Equal((1, false), (article.Article.TotalLikes, article.Article.IsSelfLiked));

            // Like toggles: the first tap takes TotalLikes from 1 to 2 and adds a live
            // UserReaction row for Alice; the second goes back to 1 and leaves no live row.
            Tap(article.CommandLike);
            WaitFor(() => article.Article.IsSelfLiked && !article.IsBusy);
            Assert.Equal((2, 1), (article.Article.TotalLikes, Rows("UserReaction", r => r.Int("TransactionID") == 1 && r.Int("CreatedBy") == 1 && !r.Is("IsDeleted")).Count));
            Tap(article.CommandLike);
            WaitFor(() => !article.Article.IsSelfLiked && !article.IsBusy);
            Assert.Equal((1, 0), (article.Article.TotalLikes, Rows("UserReaction", r => r.Int("TransactionID") == 1 && r.Int("CreatedBy") == 1 && !r.Is("IsDeleted")).Count));

            Tap(article.CommandShowHideComments);
            WaitFor(() => article.IsCommentsVisible && article.Comments.Count == 2 && !article.IsRefreshingComments);
            // Counts every comment row, deleted ones included, so the later check shows exactly
            // one was added.
            int before = Server.State.Rows("UserComment").Count;
            // An empty text is submitted first; since the later count is before + 1, it added no
            // row.
            article.NewCommentText = "";
            Tap(article.CommandSubmitComment);
            article.NewCommentText = "Is there a beginners slot?";
            Tap(article.CommandSubmitComment);
            WaitFor(() => article.Comments.Count == 3);
            // The new comment is first in Comments and TotalComments goes from 2 to 3.
            Assert.Equal(("Is there a beginners slot?", "Alice Martin", 3, before + 1), (article.Comments[0].Text, article.Comments[0].CreatedBy_Name, article.Article.TotalComments, Server.State.Rows("UserComment").Count));

            var comment = article.Comments[0];
            // Exactly one alert, the delete confirmation, is raised; then the comment leaves the
            // list and TotalComments drops back to 2.
            Tap(article.CommandDeleteComment, comment);
            WaitFor(() => article.Comments.Count == 2);
            Assert.Equal(new[] { Translator.Translate("MSG_ConfirmDeleteComment") }, Alerts);
            Assert.Equal(2, article.Article.TotalComments);
            // The deleted comment is found by its GUID and is marked IsDeleted.
            Assert.True(Server.State.ByGuid("UserComment", comment.GUID).Is("IsDeleted"));
        });

        /// <summary>
        /// Job 16: Home's alerts button opens Alice's alerts; the booking alert, marked read as it
        /// opens, leads to its booking; the rest are marked read at once; the article alert leads
        /// to its article.
        /// </summary>
        [Fact]
        public void Job16_Alerts_open_their_booking_and_article_and_are_all_marked_read() => Run(() =>
        {
            var home = OpenHome();
            Tap(home.CommandAlerts);
            var alerts = Screen<AlertListView, AlertListViewModel>();
            // Alice has three alerts; only the third starts as read.
            WaitFor(() => alerts.Notifications?.Count == 3 && !alerts.IsBusy);
            Assert.Equal(new[] { "Booking confirmed", "New article", "Welcome to Gartevik" }, alerts.Notifications.Select(n => n.Subject));
            Assert.Equal(new[] { false, false, true }, alerts.Notifications.Select(n => n.IsRead));

            Tap(alerts.CommandNotificationSelected, alerts.Notifications[0]);
            var detail = Screen<AlertDetailView, AlertDetailViewModel>();
            // Opening the detail marks the first alert read, recorded as a MobileNotificationRead
            // row for detail 1 and consumer 1.
            WaitFor(() => detail.Notification.IsRead);
            Assert.Single(Rows("MobileNotificationRead", r => r.Int("MobileNotificationDetailID") == 1 && r.Int("ConsumerID") == 1));
            // The alert's action opens the booking it refers to.
            Tap(detail.CommandNotificationAction);
            var booking = Screen<BookingDetailView, BookingDetailViewModel>();
            Assert.Equal("BK000001", booking.Booking.TransactionNo);
            // Back from the booking returns to the detail, then to the list; each wait confirms
            // the pop.
            Tap(booking.CommandGoBack);
            WaitFor(() => TopPage is AlertDetailView);
            Tap(detail.CommandGoBack);
            WaitFor(() => TopPage is AlertListView);

            // Alert 2 is still unread here, so the check after the button shows the button marked
            // it.
            Assert.False(Server.State.ById("MobileNotification", 2).Is("IsRead"));
            // The list page's button is found by its icon text; tapping it marks the alerts read
            // and reloads the list.
            TapButton(TopPage, char.ConvertFromUtf32(0xF0139));
            WaitFor(() => !alerts.IsBusy && alerts.Notifications.Count == 3 && alerts.Notifications.All(n => n.IsRead));
            // Every stored alert for consumer 1 is checked, not only the three shown.
            Assert.All(Rows("MobileNotification", n => n.Int("ConsumerID") == 1), n => Assert.True(n.Is("IsRead")));

            // Notifications[1] is the "New article" alert; its action opens the article detail.
            Tap(alerts.CommandNotificationSelected, alerts.Notifications[1]);
            detail = Screen<AlertDetailView, AlertDetailViewModel>();
            Tap(detail.CommandNotificationAction);
            var article = Screen<ArticleDetailView, ArticleDetailViewModel>();
            WaitFor(() => article.Article != null);
            Assert.Equal("New padel courts open", article.Article.Title);
        });

        #endregion

        #region Rules and error paths

        /// <summary>
        /// The answers to an invitation: a member already in the community, an address already
        /// invited (sent again only after the confirmation), a new address; and a member who is no
        /// administrator gets no remove action and is refused an invitation.
        /// </summary>
        [Fact]
        public void Invitations_answer_members_and_repeats_and_are_for_administrators_only() => Run(() =>
        {
            var community = OpenCommunity("Harbour runners");
            // Members of Harbour runners in list order; Alice is an administrator there, so the
            // invite row shows.
            Assert.Equal(new[] { "dana@example.com", "alice@example.com", "bruno@example.com" }, community.Members.Select(m => m.Consumer_Email));
            Assert.True(InviteRowShown);
            // Three invitations in turn: bruno is already a member, dana already invited, eve new.
            // Each waits for a new toast and an idle page before the next, so queued answers line
            // up with their prompts.
            foreach (var email in new[] { "bruno@example.com", "dana@example.com", "eve@example.com" })
            {
                int toasts = Toasts.Count;
                _answers.Enqueue(email);
                Tap(community.CommandInviteMember);
                WaitFor(() => Toasts.Count > toasts && !community.IsBusy);
            }
            // Members grows from three to four because eve is added; dana, sent again after the
            // confirmation, stays one row.
            WaitFor(() => community.Members.Count == 4);
            string invited = Translator.Translate("MSG_MemberInvitedSuccess");
            // bruno gets the already-assigned toast; dana and eve each get the invited message
            // with [email] replaced.
            Assert.Equal(new[] { Translator.Translate("MSG_MemberAlreadyAssigned"), invited.Replace("[email]", "dana@example.com"), invited.Replace("[email]", "eve@example.com") }, Toasts);
            Assert.Equal(new[] { Translator.Translate("MSG_MemberAlreadyInvited") }, Alerts);
            // Sending to dana again adds no second membership row.
            Assert.Single(Rows("CommunityMember", m => m.Int("CommunityID") == 1 && m.Str("Consumer_Email") == "dana@example.com"));

            // The second OpenHome signs in as Bruno with his own PIN; Toasts and Alerts keep
            // counting across both sessions, which is why the next toast is the fourth.
            var asBruno = OpenCommunity("Harbour runners", "bruno@example.com", "4321");
            // Bruno is not an administrator, and the invite row is hidden for him.
            Assert.False(asBruno.IsAdministrator || InviteRowShown);
            _answers.Enqueue(Translator.Translate("BTN_RemoveMember"));
            // A tap on a member raises no action sheet for Bruno, so the queued remove answer
            // stays unused, which Assert.Single checks.
            Tap(asBruno.CommandMemberTapped, asBruno.Members.Single(m => m.ConsumerID == 1));
            Assert.Single(_answers);
            // The unused answer is cleared so it cannot answer the invitation prompt below.
            _answers.Clear();
            _answers.Enqueue("frank@example.com");
            // Bruno's invitation is refused with a fourth toast.
            Tap(asBruno.CommandInviteMember);
            WaitFor(() => Toasts.Count == 4);
            Assert.Equal(Translator.Translate("MSG_InvalidCommunity"), Toasts.Last());
            // Four live rows: the three starting members and eve; dana's repeat and Bruno's
            // refused invitation added none.
            Assert.Equal(4, Rows("CommunityMember", m => m.Int("CommunityID") == 1 && !m.Is("IsDeleted")).Count);
        });

        /// <summary>
        /// Cancel on a new event leaves the page with nothing stored; on an edit of a community or
        /// an event it puts the stored record back, the event's start and end included for the
        /// next edit.
        /// </summary>
        [Fact]
        public void Cancel_leaves_a_new_event_unsaved_and_puts_back_the_stored_community_and_event() => Run(() =>
        {
            var community = OpenCommunity("Harbour runners");
            // Edit, then discard: the typed name is dropped and the community page shows the
            // stored name again; the server never got the new one.
            Tap(community.CommandEditCommunityInfo);
            community.Community.Name = "Harbour walkers";
            Tap(community.CommandDiscardCommunity);
            WaitFor(() => community.ScreenMode == ScreenMode.View && !community.IsBusy);
            Assert.Equal(("Harbour runners", "Harbour runners"), (community.Community.Name, Server.State.ById("Community", 1).Str("Name")));

            // A new event discarded returns to the community page and stores no Event row.
            Tap(community.CommandNewEventTapped);
            var ev = Screen<EventView, EventViewModel>();
            ev.Event.Name = "Unsaved run";
            Tap(ev.CommandDiscardCommunity);
            WaitFor(() => TopPage is CommunityView);
            Assert.DoesNotContain(Server.State.Rows("Event"), e => e.Str("Name") == "Unsaved run");

            // The single event on the list, ID 4.
            Tap(community.CommandEventTapped, community.Events.Single());
            ev = Screen<EventView, EventViewModel>();
            WaitFor(() => ev.ScreenMode == ScreenMode.View && ev.Event?.ID == 4 && !ev.IsBusy);
            // The start is kept to compare with what is stored after a later save.
            var start = ev.Event.StartAt;
            Tap(ev.CommandEditEventInfo);
            ev.Event.Name = "Harbour 5k run";
            // A discard during an edit puts the stored name back.
            Tap(ev.CommandDiscardCommunity);
            WaitFor(() => ev.ScreenMode == ScreenMode.View && !ev.IsBusy);
            Assert.Equal("Harbour 10k run", ev.Event.Name);
            // Edit again and save with no changes: the stored StartAt must still equal the value
            // read before, so the discard also restored the start.
            Tap(ev.CommandEditEventInfo);
            Tap(ev.CommandSaveTapped);
            WaitFor(() => ev.ScreenMode == ScreenMode.View && !ev.IsBusy);
            Assert.Equal((start, "Harbour 10k run"), (Server.State.ById("Event", 4).Date("StartAt"), ev.Event.Name));
        });

        /// <summary>
        /// Going is refused with the code's message on a full event and on one that has ended;
        /// the attendance lists stay as they were.
        /// </summary>
        [Fact]
        public void Going_is_refused_on_a_full_event_and_on_an_ended_one() => Run(() =>
        {
            OpenHome();
            // Both events are timed from the local clock: one two days ahead, one two days back.
            var now = DateTimeOffset.Now;
            // The full event has one seat, taken by the Server.State.Attend call that follows
            // before any page opens.
            var full = Server.State.Insert("Event", Json.Obj().Set("Name", "Padel clinic").Set("StartAt", now.AddDays(2)).Set("EndAt", now.AddDays(2).AddHours(1))
                .Set("TotalSeats", 1).Set("SystemPrivacyID", 1), 2);
            Server.State.Attend(full, 2, true, 1);
            // The ended event has both start and end in the past, with seats to spare.
            var ended = Server.State.Insert("Event", Json.Obj().Set("Name", "Harbour cleanup").Set("StartAt", now.AddDays(-2)).Set("EndAt", now.AddDays(-2).AddHours(2))
                .Set("TotalSeats", 20).Set("SystemPrivacyID", 1), 2);

            foreach (var row in new[] { full, ended })
            {
                // Opened by ID through the navigation service with a parameter that holds only the
                // event ID; the page loads the rest.
                Run(() => Navigation.NavigateToAsync<EventViewModel>(new EventViewModelParameter { Event = new Event { ID = row.Id() } }));
                var ev = Screen<EventView, EventViewModel>();
                // Waits for the right event and its attendance list before going is tapped.
                WaitFor(() => ev.Event?.ID == row.Id() && ev.EventAttendances != null && !ev.IsBusy);
                int alerts = Alerts.Count;
                Tap(ev.CommandGoingTapped);
                // Each refusal comes as an alert; counting from before the tap keeps the two
                // events' alerts apart.
                WaitFor(() => Alerts.Count > alerts && !ev.IsBusy);
                // No attendance is set for Alice on the page.
                Assert.Null(ev.CurrentUserAttendance);
                Tap(ev.CommandGoBack);
                WaitFor(() => !(TopPage is EventView));
            }
            // In loop order: the full event's message, then the ended event's message.
            Assert.Equal(new[] { Translator.Translate("MSG_EventMaxCapacityReached"), Translator.Translate("MSG_EventExpired") }, Alerts);
            // Neither event gains an attendance row for consumer 1.
            Assert.DoesNotContain(Server.State.Rows("EventAttendance"), a => a.Int("ConsumerID") == 1 && (a.Int("EventID") == full.Id() || a.Int("EventID") == ended.Id()));
        });

        /// <summary>
        /// An alert opened by its GUID, as a tapped push notification opens it, is fetched and
        /// marked read; the GUID of another consumer's alert opens nothing and marks nothing.
        /// </summary>
        [Fact]
        public void An_alert_opened_by_its_guid_is_fetched_and_marked_read_for_its_consumer_only() => Run(() =>
        {
            OpenHome();
            var shown = new List<(string Subject, bool? IsRead)>();
            // The assertions tie the first GUID to Alice's alert 1 and the second to alert 4,
            // another consumer's.
            foreach (var guid in new[] { "88888888-0000-4000-8000-000000000001", "88888888-0000-4000-8000-000000000004" })
            {
                // The GUID itself is the navigation parameter, as a tapped push notification
                // supplies it.
                Run(() => Navigation.NavigateToAsync<AlertDetailViewModel>(new Guid(guid)));
                var detail = Screen<AlertDetailView, AlertDetailViewModel>();
                // IsLoading turns false once the fetch returns, found or not.
                WaitFor(() => !detail.IsLoading);
                // Gives the read mark up to two seconds; for the foreign GUID it never comes, and
                // the loop then records nulls.
                Forms.PumpMainThreadUntil(() => detail.Notification?.IsRead == true, TimeSpan.FromSeconds(2));
                shown.Add((detail.Notification?.Subject, detail.Notification?.IsRead));
                Tap(detail.CommandGoBack);
                WaitFor(() => !(TopPage is AlertDetailView));
            }

            // The foreign GUID shows no subject and no read state.
            Assert.Equal(new[] { ("Booking confirmed", (bool?)true), (null, null) }, shown);
            // Alert 4 stays unread on the server.
            Assert.Equal((true, false), (Server.State.ById("MobileNotification", 1).Is("IsRead"), Server.State.ById("MobileNotification", 4).Is("IsRead")));
        });

        /// <summary>
        /// The article list (twenty a page), an article's comments (fifty) and the alerts (thirty)
        /// ask for the next page only after a full one; the article search matches the title.
        /// </summary>
        [Fact]
        public void Lists_load_the_next_page_only_after_a_full_one() => Run(() =>
        {
            var now = DateTimeOffset.Now;
            // Twenty-five articles, an hour apart, going back from now, and two comments each on
            // article 2; with the 2 posted articles already there, the list holds 27.
            for (int i = 1; i <= 25; i++)
            {
                Server.State.Insert("Article", Json.Obj().Set("Title", "Club news " + i).Set("ArticleStatusID", 2).Set("PublishDateTime", now.AddHours(-i)));
                Server.State.Insert("UserComment", Json.Obj().Set("SystemTransactionTypeID", 2).Set("TransactionID", 2).Set("Text", "Comment " + i).Set("IsApproved", true), 2);
                Server.State.Insert("UserComment", Json.Obj().Set("SystemTransactionTypeID", 2).Set("TransactionID", 2).Set("Text", "Reply " + i).Set("IsApproved", true), 2);
            }
            // Thirty reminders for consumer 1 plus Alice's three alerts already there make 33.
            for (int i = 1; i <= 30; i++)
            {
                Server.State.Notify(1, "Reminder " + i, "Court booking reminder", null, null, null, null);
            }
            // Inserted last, so it is the newest comment and the 51st, after the 50 above.
            Server.State.Insert("UserComment", Json.Obj().Set("SystemTransactionTypeID", 2).Set("TransactionID", 2).Set("Text", "Last word").Set("IsApproved", true), 2);
            var home = OpenHome();

            var list = Show<QueryArticleViewModel>(new QueryArticleView());
            WaitFor(() => list.Articles?.Count == 20 && !list.IsBusy);
            // A full first page of twenty keeps the default threshold, so more can load.
            Assert.Equal(QueryArticleViewModel.DefaultRemainingItemsThreshold, list.RemainingItemsThreshold);
            Tap(list.CommandLoadData);
            // 20 + 7 = 27; the short second page sets the threshold to -1, which stops further
            // loads.
            WaitFor(() => list.Articles.Count == 27 && !list.IsBusy);
            Assert.Equal(-1, list.RemainingItemsThreshold);
            // The lower-case "summer" matches "Summer opening hours" and none of the "Club news"
            // titles.
            list.SearchText = "summer";
            Tap(list.CommandSearchTextChanged);
            WaitFor(() => list.Articles.Count == 1 && !list.IsBusy);
            Assert.Equal("Summer opening hours", list.Articles[0].Title);

            Tap(list.CommandArticleSelected, list.Articles[0]);
            var article = Screen<ArticleDetailView, ArticleDetailViewModel>();
            WaitFor(() => article.Article != null && !article.IsLoading);
            Tap(article.CommandShowHideComments);
            // The first page of comments holds 50 of the 51.
            WaitFor(() => article.Comments.Count == 50 && !article.IsRefreshingComments);
            Assert.Equal(ArticleDetailViewModel.DefaultRemainingCommentThreshold, article.RemainingCommentThreshold);
            Tap(article.CommandLoadMoreComments);
            WaitFor(() => article.Comments.Count == 51 && !article.IsRefreshingComments);
            // Newest first: "Last word" on top and the oldest, "Comment 1", at the end; the short
            // page of one sets the threshold to -1.
            Assert.Equal(("Last word", "Comment 1", -1), (article.Comments[0].Text, article.Comments[50].Text, article.RemainingCommentThreshold));
            Tap(article.CommandGoBack);
            // GoBack is tapped twice; the wait only requires that the article page is off the top
            // and Home is idle.
            Tap(article.CommandGoBack);
            WaitFor(() => !(TopPage is ArticleDetailView) && !home.IsBusy);

            Tap(home.CommandAlerts);
            var alerts = Screen<AlertListView, AlertListViewModel>();
            WaitFor(() => alerts.Notifications?.Count == 30 && !alerts.IsBusy);
            Assert.Equal(AlertListViewModel.DefaultRemainingItemsThreshold, alerts.RemainingItemsThreshold);
            Tap(alerts.CommandLoadMore);
            // The full first page of thirty leads to one more page of three: 30 + 3 = 33, and that
            // short page ends paging.
            WaitFor(() => alerts.Notifications.Count == 33 && !alerts.IsBusy);
            Assert.Equal(-1, alerts.RemainingItemsThreshold);
        });

        #endregion
    }
}
