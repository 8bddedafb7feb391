using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Database;
using Gartevik.Core.Resources;
using Gartevik.Core.Services;
using Gartevik.LORDAFEN.Droid;
using Gartevik.LORDAFEN.Droid.Services;
using Gartevik.MobileConsumer;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Themes;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views;
using Gartevik.Tests.Api;
using GartevikApi;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Gartevik.Tests.Ui;
using ZXing.Net.Mobile.Forms;

namespace Gartevik.Tests.Jobs
{
    /// <summary>
    /// Jobs 1 to 4 and 18 to 20 (start, sign in, sign up, member request, my profile, member QR
    /// code, settings and sign out) through the app's pages and view models on the headless
    /// platform, each test against its own backend replacement started from the seed.
    /// </summary>
    [Collection(HeadlessPlatformCollection.Name)]
    public class AccountJobTests : ApiTestBase, IDisposable
    {
        private readonly ApiServerFixture _fixture;

        public AccountJobTests() : this(new ApiServerFixture())
        {
        }

        /// <summary>
        /// The app launched from its launcher activity, as on a device (MainActivity registers the
        /// platform services), signed out and pointed at this test's server.
        /// </summary>
        private AccountJobTests(ApiServerFixture fixture) : base(fixture)
        {
            _fixture = fixture;
            Launch();
            Settings.ApiConnectionString = Server.Url + "/";
        }

        /// <summary>
        /// The app closed, and the other tests' platform services back in place of MainActivity's
        /// (as PushNotificationTests).
        /// </summary>
        public new void Dispose()
        {
            Settle();
            while (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
            }
            ActivityHost.Reset();
            Xamarin.Forms.Application.Current = null;
            DependencyService.Register<IDatabasePathService, TestDatabasePathService>();
            DependencyService.Register<ILocalizeCulture, TestLocalizeCulture>();
            ServiceContainer.Register<IDeviceInstallationService>(() => new DeviceInstallationService());
            base.Dispose();
            _fixture.Dispose();
        }

        private static void Launch()
        {
            ActivityHost.Reset();
            ActivityHost.StartLauncher(typeof(MainActivity).Assembly);
        }

        #region Helpers

        /// <summary>
        /// The page in front: the top popup or modal, else the current page of the Shell (its
        /// content made as the Shell renderer makes it) or of the navigation page.
        /// </summary>
        private static Page TopPage
        {
            get
            {
                var main = Xamarin.Forms.Application.Current.MainPage;
                if (PopupNavigation.Instance.PopupStack.Count > 0) { return PopupNavigation.Instance.PopupStack.Last(); }
                if (main.Navigation.ModalStack.Count > 0) { return main.Navigation.ModalStack.Last(); }
                if (main is Shell shell)
                {
                    ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
                    return shell.CurrentPage;
                }
                return ((NavigationPage)main).CurrentPage;
            }
        }

        private Page _shown;

        /// <summary>
        /// Waits for the page of view model T in front and, as the renderers do, makes it appear
        /// (the one it replaced disappears); returns its view model.
        /// </summary>
        private T Screen<T>() where T : class
        {
            WaitFor(() => TopPage?.BindingContext is T);
            var page = TopPage;
            // The popups appear as they are pushed.
            if (page != _shown && !(page is Rg.Plugins.Popup.Pages.PopupPage))
            {
                _shown?.SendDisappearing();
                _shown = page;
                page.SendAppearing();
            }
            return (T)page.BindingContext;
        }

        private static IEnumerable<Element> Tree(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        private static void Tap(ICommand command, object parameter = null) => command.Execute(parameter);

        /// <summary>
        /// Taps or types, waits for the next alert and for the screen to settle; returns the
        /// alert's message.
        /// </summary>
        private string AlertAfter(ViewModelBase screen, Action action)
        {
            int count = Alerts.Count;
            action();
            WaitFor(() => Alerts.Count > count && !screen.IsBusy);
            // A list of messages comes one a line.
            return Alerts.Last().TrimEnd();
        }

        /// <summary>
        /// Taps the row of the page's table with this label (or button text) and answers the
        /// prompt it opens with the text.
        /// </summary>
        private static void TapRow(string label, string answer = null)
        {
            var model = ((ITableViewController)Tree(TopPage).OfType<TableView>().Single()).Model;
            var (section, row) = Enumerable.Range(0, model.GetSectionCount()).SelectMany(i => Enumerable.Range(0, model.GetRowCount(i)).Select(j => (i, j)))
                .Single(p => (model.GetCell(p.i, p.j) as CustomViewCell)?.Label == label || (model.GetCell(p.i, p.j) as CustomButtonCell)?.Text == label);
            var subscriber = new object();
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) => args.SetResult(answer));
            try
            {
                // As the table's renderer does when a row is touched.
                model.RowSelected(section, row);
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName);
            }
        }

        /// <summary>My profile once it shows the consumer's stored profile and takes taps.</summary>
        private MyProfileViewModel ProfileScreen(int consumerID)
        {
            var profile = Screen<MyProfileViewModel>();
            WaitFor(() => profile.Consumer?.ID == consumerID && !profile.IsBusy);
            return profile;
        }

        /// <summary>Taps My profile's Delete My Account row; returns the page's view model once it holds the request.</summary>
        private DeleteMyAccountViewModel OpenDeletion()
        {
            TapRow("Delete My Account");
            var delete = Screen<DeleteMyAccountViewModel>();
            WaitFor(() => delete.ConsumerMemberDelete != null);
            return delete;
        }

        /// <summary>The code the backend sent to the e-mail (as the user reads it in the mail).</summary>
        private string CodeSentTo(string email) => Server.State.Otps.Last(o => o.Email == email).Code;

        /// <summary>
        /// The first page as App.InitNavigation shows it (Welcome while signed out).
        /// </summary>
        /// <remarks>
        /// The tests return tasks: xunit waits for the app's async void work only in void tests,
        /// and some of it (a sign-out's device deregistration) ends on the app's main thread.
        /// </remarks>
        private async Task<WelcomeViewModel> OpenWelcomeAsync()
        {
            await Resolve<INavigationService>().InitializeAsync();
            return Screen<WelcomeViewModel>();
        }

        private async Task<AppShellViewModel> SignInThroughLoginAsync(string email, string pin)
        {
            Tap((await OpenWelcomeAsync()).CommandLogin);
            var login = Screen<LoginViewModel>();
            login.UserName.Value = email;
            // The fourth digit of the PIN signs in (the PIN entry's CommandPinCompleted).
            login.Password.Value = pin;
            return ShellScreen();
        }

        /// <summary>
        /// Waits for the shell and for it to load the user's pro outlets (its menu takes taps
        /// again then); returns its view model.
        /// </summary>
        private static AppShellViewModel ShellScreen()
        {
            WaitFor(() => Xamarin.Forms.Application.Current.MainPage is AppShellView);
            var shell = (AppShellViewModel)Xamarin.Forms.Application.Current.MainPage.BindingContext;
            WaitFor(() => !shell.IsBusy);
            return shell;
        }

        #endregion

        #region Jobs

        /// <summary>
        /// Job 1: launched from the launcher activity, the app opens the Welcome page without a
        /// session and the Home tab of the shell with one, in the stored theme, its texts from
        /// AppResources.
        /// </summary>
        [Fact]
        public void Job01_Start_opens_Welcome_or_the_Home_shell_in_the_stored_theme() => Run(async () =>
        {
            var welcome = Assert.IsType<WelcomeView>(((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage);
            Assert.Contains(Tree(welcome).OfType<Label>(), l => l.Text == AppResources.BTN_LogIn);

            await SignInAsync("alice@example.com", "1234");
            Settings.SelectedThemeName = nameof(LordafenTheme);
            Launch();

            ShellScreen();
            Assert.Equal("PAGE_Home", Shell.Current.CurrentItem.CurrentItem.Route);
            Screen<HomeViewModel>();
            Assert.IsType<LordafenTheme>(Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Last());
        });

        /// <summary>
        /// Job 2: the empty fields get their messages, a wrong PIN the sign-in failure; the right
        /// PIN opens a session and the shell, with the pro menu for a pro user.
        /// </summary>
        [Fact]
        public void Job02_Sign_in_checks_the_fields_and_the_PIN_and_opens_the_shell() => Run(async () =>
        {
            Tap((await OpenWelcomeAsync()).CommandLogin);
            var login = Screen<LoginViewModel>();

            Tap(login.CommandSignIn);
            Assert.Equal(new[] { "Email / Mobile is required" }, login.UserName.Errors);
            Assert.Equal(new[] { "Password is required" }, login.Password.Errors);

            login.UserName.Value = "bruno@example.com";
            Assert.Equal("Login failed. Please check your details and try again.", AlertAfter(login, () => login.Password.Value = "9999"));
            Assert.IsType<LoginView>(TopPage);

            login.Password.Value = "4321";
            var shell = ShellScreen();
            Assert.True(shell.IsProAccountVisible);
            Assert.Contains("Harbour Sports Club", shell.TenantOutlets.Select(o => o.Name));
            Assert.True(Settings.IsLoggedIn && Settings.IsPro);
            Assert.Equal(2, Settings.ConsumerID);
            Assert.Contains(Server.State.Table("ConsumerSession"), r => r.Int("ConsumerID") == 2 && r.Str("ConsumerSessionGUID").Equals(Settings.ConsumerSessionGUID, StringComparison.OrdinalIgnoreCase));
        });

        /// <summary>
        /// Job 3: the e-mail, the code, the PIN and the name are checked step by step, then the
        /// account is created and signed in.
        /// </summary>
        [Fact]
        public void Job03_Sign_up_verifies_the_email_and_creates_the_account() => Run(async () =>
        {
            Tap((await OpenWelcomeAsync()).CommandSignUp);
            var signUp = Screen<SignUpViewModel>();

            signUp.Email.Value = "dana@";
            Tap(signUp.CommandGenerateOTP);
            Assert.Equal(new[] { "Invalid email is supplied" }, signUp.Email.Errors);
            signUp.Email.Value = "dana@example.com";
            Tap(signUp.CommandGenerateOTP);
            WaitFor(() => signUp.IsOtpGenerated && !signUp.IsBusy);
            signUp.OTPInput = CodeSentTo("dana@example.com");
            WaitFor(() => signUp.CurrentSignUpStep == 1);

            signUp.PIN.Value = "12";
            Tap(signUp.CommandNext, 2);
            Assert.Equal((1, "Invalid pin is supplied"), (signUp.CurrentSignUpStep, signUp.PIN.Errors.Single()));
            signUp.PIN.Value = "5555";
            Tap(signUp.CommandNext, 2);
            Tap(signUp.CommandCreateAccount);
            Assert.Equal(new[] { "Invalid name is supplied" }, signUp.Name.Errors);
            signUp.Name.Value = "Dana Lopez";
            signUp.Mobile = "+23057001111";
            Tap(signUp.CommandCreateAccount);

            ShellScreen();
            var dana = Server.State.FindConsumer("dana@example.com");
            Assert.Equal(("Dana Lopez", "+23057001111", "5555"), (dana.Str("Name"), dana.Str("Mobile"), Server.State.Pin(dana.Id())));
            Assert.Equal((dana.Id(), "Dana Lopez"), (Settings.ConsumerID, Settings.Name));
        });

        /// <summary>
        /// Job 4, behind the licence gate (the licence server refuses, so the Welcome page's link
        /// opens nothing): the request is begun at MemberRequestViewModel, as the gate would open it.
        /// </summary>
        [Fact]
        public void Job04_Member_request_goes_from_the_email_to_a_stored_request() => Run(async () =>
        {
            var welcome = await OpenWelcomeAsync();
            Tap(welcome.CommandBecomeMember);
            WaitFor(() => !welcome.IsLoading);
            Assert.IsType<WelcomeView>(TopPage);
            await welcome.NavigateToAsync<MemberRequestViewModel>();
            var request = Screen<MemberRequestViewModel>();

            request.Email.Value = "erin@example.com";
            Tap(request.CommandGenerateOTP);
            WaitFor(() => request.CurrentMemberRequestStepEnum == MemberRequestStep.OTP && !request.IsBusy);
            request.OTPInput = CodeSentTo("erin@example.com");
            WaitFor(() => request.CurrentMemberRequestStepEnum == MemberRequestStep.Profile);

            Tap(request.CommandNext, MemberRequestStep.Membership);
            Assert.Equal(("Invalid first name is supplied", "Invalid last name is supplied"), (request.FirstName.Errors.Single(), request.LastName.Errors.Single()));
            request.FirstName.Value = "Erin";
            request.LastName.Value = "Hale";
            request.Mobile.Value = "+23057002222";
            Tap(request.CommandNext, MemberRequestStep.Membership);
            WaitFor(() => request.CurrentMemberRequestStepEnum == MemberRequestStep.Membership);
            Assert.Equal(new[] { "Club membership", "Guest house loyalty" }, request.Memberships.Select(m => m.Name));
            Assert.False(request.HasTermsAndConditions || request.HasPrivacyPolicy);

            Tap(request.CommandMembershipTapped, request.Memberships[0]);
            Assert.Equal(new[] { "Adult", "Junior (under 18)" }, request.SelectedMembership.AgeGroups.Select(a => a.Name));
            Tap(request.CommandAgeGroupTapped, request.SelectedMembership.AgeGroups[0]);
            Tap(request.CommandPriceTapped, request.SelectedMembershipAgeGroup.Prices.Single(p => p.Price == 170));
            Assert.Contains("Erin Hale", AlertAfter(request, () => Tap(request.CommandCreateAccount)));

            Assert.IsType<WelcomeView>(TopPage);
            var stored = Server.State.Table("MemberRequest").Single();
            Assert.Equal(("erin@example.com", "Erin Hale", 1, 1, 2), (stored.Str("Email"), stored.Str("Name"), stored.Int("MembershipID"), stored.Int("MembershipAgeGroupID"), stored.Int("MembershipPriceID")));
        });

        /// <summary>
        /// Job 18: from the menu, the profile is shown and a change saved; the PIN is changed with
        /// the current one; the account deletion is asked for with a reason.
        /// </summary>
        [Fact]
        public void Job18_My_profile_saves_changes_the_PIN_and_asks_for_deletion() => Run(async () =>
        {
            Tap((await SignInThroughLoginAsync("alice@example.com", "1234")).CommandMyProfile);
            var profile = ProfileScreen(1);
            Assert.Equal("4 Coral Street, Port Town", profile.Consumer.Address);

            TapRow("Mobile", "+23057004444");
            WaitFor(() => Settings.Mobile == "+23057004444" && !profile.IsBusy);
            Assert.Equal("+23057004444", Server.State.ById("Consumer", 1).Str("Mobile"));

            TapRow("PIN");
            var changePin = Screen<ChangePinViewModel>();
            WaitFor(() => changePin.Consumer != null);
            Assert.False(changePin.IsRecoveryMode);
            (changePin.CurrentPIN, changePin.NewPIN, changePin.ConfirmPIN) = ("1234", "8642", "8642");
            Assert.Equal("PIN has been successfully changed.", AlertAfter(changePin, () => Tap(changePin.CommandSave)));
            Assert.Same(profile, Screen<MyProfileViewModel>());
            Assert.Equal("8642", Server.State.Pin(1));

            var delete = OpenDeletion();
            delete.ConsumerMemberDelete.Comments = "Moving abroad";
            Assert.Equal(AppResources.MSG_AccountDeleteSuccess, AlertAfter(delete, () => Tap(delete.CommandSubmitTapped)));
            Assert.Equal("Moving abroad", Server.State.Table("ConsumerMemberDelete").Single(r => r.Int("ConsumerID") == 1).Str("Comments"));
        });

        /// <summary>
        /// Job 19: the QR code button of Home shows the consumer's code: type, time and GUID,
        /// encrypted, drawn by the barcode view.
        /// </summary>
        [Fact]
        public void Job19_Member_QR_code_is_drawn_from_the_consumers_code() => Run(async () =>
        {
            await SignInThroughLoginAsync("bruno@example.com", "4321");
            Tap(Screen<HomeViewModel>().CommandConsumerMemberQrCode);
            var qr = Screen<ConsumerMemberQrCodeViewModel>();
            WaitFor(() => qr.Consumer != null && qr.QrCodeValue != null);

            var barcode = Tree(TopPage).OfType<ZXingBarcodeImageView>().Single();
            Assert.Equal(qr.QrCodeValue, barcode.BarcodeValue);
            // As a reader at the desk would: decrypted with the QR key.
            var parts = Crypto.Decrypt(qr.QrCodeValue, "YOUR_QR_CODE_ENCRYPTION_KEY").Split(';');
            Assert.Equal(("1", "11111111-0000-4000-8000-000000000002"), (parts[0], parts[2]));
            Assert.InRange(DateTime.ParseExact(parts[1], "yyyy/MM/dd HH:mm:ss", null), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Equal("Bruno Costa", qr.Consumer.Name);

            Tap(qr.CommandGoBack);
            Screen<HomeViewModel>();
        });

        /// <summary>
        /// Job 20: Settings shows who is signed in and, with the licence refused, no terms or
        /// privacy links; the menu's Sign Out ends the session on the backend and opens Welcome.
        /// </summary>
        [Fact]
        public void Job20_Settings_and_the_menu_sign_out() => Run(async () =>
        {
            var shell = await SignInThroughLoginAsync("alice@example.com", "1234");
            var session = Settings.ConsumerSessionGUID;
            Tap(shell.CommandSettings);
            var settings = Screen<SettingsViewModel>();
            WaitFor(() => settings.Name == "Alice Martin" && !settings.IsLoading);
            Assert.False(settings.HasTermsAndConditions || settings.HasPrivacyPolicy);

            Tap(shell.CommandLogout);
            Screen<WelcomeViewModel>();
            Assert.False(Settings.IsLoggedIn);
            Assert.Equal(2, Server.State.Table("ConsumerSession").Single(r => r.Str("ConsumerSessionGUID").Equals(session, StringComparison.OrdinalIgnoreCase)).Int("StatusID"));
        });

        #endregion

        #region Rules and error paths

        /// <summary>
        /// Job 2, forgotten PIN: a code for an e-mail with no account ends in its message; for an
        /// account, a wrong code is refused, the right one opens the PIN change in recovery mode
        /// (no current PIN) and the new PIN is stored.
        /// </summary>
        [Fact]
        public void Forgot_PIN_verifies_the_emailed_code_then_changes_the_PIN_in_recovery_mode() => Run(async () =>
        {
            Tap((await OpenWelcomeAsync()).CommandLogin);
            var login = Screen<LoginViewModel>();
            login.UserName.Value = "nobody@example.com";
            Tap(login.CommandForgotPassword);
            var otp = Screen<OTPViewModel>();
            WaitFor(() => otp.IsOtpGenerated && !otp.IsBusy);
            Assert.Equal(AppResources.MSG_AccountNotFound, AlertAfter(login, () => otp.OTPInput = CodeSentTo("nobody@example.com")));
            Assert.Same(login, Screen<LoginViewModel>());

            login.UserName.Value = "alice@example.com";
            Tap(login.CommandForgotPassword);
            otp = Screen<OTPViewModel>();
            WaitFor(() => otp.IsOtpGenerated && !otp.IsBusy);
            string code = CodeSentTo("alice@example.com");
            Assert.Equal("Invalid OTP. Please double check and try again.", AlertAfter(otp, () => otp.OTPInput = code == "0000" ? "1111" : "0000"));
            otp.OTPInput = code;

            var changePin = Screen<ChangePinViewModel>();
            WaitFor(() => changePin.Consumer != null);
            Assert.True(changePin.IsRecoveryMode);
            Assert.Equal("alice@example.com", changePin.Consumer.Identifier);
            (changePin.NewPIN, changePin.ConfirmPIN) = ("2468", "2468");
            Assert.Equal("PIN has been successfully changed.", AlertAfter(changePin, () => Tap(changePin.CommandSave)));
            Assert.Same(login, Screen<LoginViewModel>());
            Assert.Equal("2468", Server.State.Pin(1));
        });

        /// <summary>
        /// Job 2, continue as guest: the shell opens with no account; its Sign Out only clears the
        /// device's session (there is none on the backend).
        /// </summary>
        [Fact]
        public void A_guest_gets_the_shell_without_an_account_and_signs_out_locally() => Run(async () =>
        {
            Tap((await OpenWelcomeAsync()).CommandLogin);
            Tap(Screen<LoginViewModel>().CommandContinueAsGuest);
            var shell = ShellScreen();
            Assert.True(Settings.IsLoggedIn && Settings.IsGuestUser);
            Assert.Equal((0, ""), (Settings.ConsumerID, Settings.ConsumerGUID));

            Tap(shell.CommandLogout);
            Screen<WelcomeViewModel>();
            Assert.False(Settings.IsLoggedIn || Settings.IsGuestUser);
            Assert.Empty(Server.State.Table("ConsumerSession"));
        });

        /// <summary>
        /// The PIN change checks the PINs before anything is sent: the current PIN outside recovery
        /// mode, four digits, the confirmation; a wrong current PIN is refused by the backend.
        /// </summary>
        [Theory]
        [InlineData(false, "", "2468", "2468", "Current PIN is required")]
        [InlineData(true, "", "24", "24", "Invalid pin is supplied")]
        [InlineData(true, "", "2468", "2469", "The PIN confirmation does not match.")]
        [InlineData(false, "1111", "2468", "2468", "Incorrect current PIN")]
        public void Change_PIN_refuses_a_missing_or_wrong_current_PIN_a_short_PIN_and_a_mismatch(bool recovery, string current, string newPin, string confirm, string message) => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var consumer = new Gartevik.Models.Consumer { GUID = Guid.Parse(Settings.ConsumerGUID), Identifier = "alice@example.com" };
            await Resolve<INavigationService>().InitializeAsync();
            await ShellScreen().NavigateToAsync<ChangePinViewModel>(new ChangePinViewModelParameter { IsRecoveryMode = recovery, Consumer = consumer });
            var changePin = Screen<ChangePinViewModel>();

            (changePin.CurrentPIN, changePin.NewPIN, changePin.ConfirmPIN) = (current, newPin, confirm);
            Assert.Equal(message, AlertAfter(changePin, () => Tap(changePin.CommandSave)));
            Assert.Same(changePin, Screen<ChangePinViewModel>());
            Assert.Equal("1234", Server.State.Pin(1));
        });

        /// <summary>
        /// A sign-up with an e-mail or a mobile another account has is refused with its message;
        /// confirming it goes back to Welcome.
        /// </summary>
        [Theory]
        [InlineData("alice@example.com", "", "Email is already registered by another account.")]
        [InlineData("dana@example.com", "+23057000002", "Mobile is already registered by another account.")]
        public void Sign_up_refuses_an_email_or_mobile_already_registered(string email, string mobile, string message) => Run(async () =>
        {
            Tap((await OpenWelcomeAsync()).CommandSignUp);
            var signUp = Screen<SignUpViewModel>();
            signUp.Email.Value = email;
            Tap(signUp.CommandGenerateOTP);
            WaitFor(() => signUp.IsOtpGenerated && !signUp.IsBusy);
            signUp.OTPInput = CodeSentTo(email);
            WaitFor(() => signUp.CurrentSignUpStep == 1);
            signUp.PIN.Value = "5555";
            Tap(signUp.CommandNext, 2);
            (signUp.Name.Value, signUp.Mobile) = ("Dana Lopez", mobile);

            Assert.Equal(message, AlertAfter(signUp, () => Tap(signUp.CommandCreateAccount)));
            Screen<WelcomeViewModel>();
            Assert.Null(Server.State.FindConsumer("dana@example.com"));
            Assert.False(Settings.IsLoggedIn);
        });

        /// <summary>
        /// A profile change the rules or the backend refuse is shown with its message and the
        /// profile as stored comes back on the screen.
        /// </summary>
        [Theory]
        [InlineData("Name", "", "Name is required")]
        [InlineData("Mobile", "+23057000002", "Mobile number already exists.")]
        public void My_profile_refuses_an_empty_name_and_another_accounts_mobile(string row, string answer, string message) => Run(async () =>
        {
            Tap((await SignInThroughLoginAsync("alice@example.com", "1234")).CommandMyProfile);
            var profile = ProfileScreen(1);

            int count = Alerts.Count;
            TapRow(row, answer);
            WaitFor(() => Alerts.Count > count && !profile.IsBusy);
            Assert.Equal(message, Alerts.Last().TrimEnd());
            Assert.Equal(("Alice Martin", "+23057000001"), (profile.Consumer.Name, profile.Consumer.Mobile));
            Assert.Equal(("Alice Martin", "+23057000001"), (Server.State.ById("Consumer", 1).Str("Name"), Server.State.ById("Consumer", 1).Str("Mobile")));
        });

        /// <summary>
        /// The deletion request needs a reason, and a second one while the first is handled is
        /// refused with its message.
        /// </summary>
        [Fact]
        public void Delete_my_account_needs_a_reason_and_is_asked_once() => Run(async () =>
        {
            Tap((await SignInThroughLoginAsync("bruno@example.com", "4321")).CommandMyProfile);
            ProfileScreen(2);
            var delete = OpenDeletion();

            Assert.Equal("Delete Account Reason is required", AlertAfter(delete, () => Tap(delete.CommandSubmitTapped)));
            delete.ConsumerMemberDelete.Comments = "Closing the club account";
            AlertAfter(delete, () => Tap(delete.CommandSubmitTapped));
            ProfileScreen(2);
            delete = OpenDeletion();
            delete.ConsumerMemberDelete.Comments = "Again";
            Assert.Equal(AppResources.MSG_AccountDeletePending, AlertAfter(delete, () => Tap(delete.CommandSubmitTapped)));
            Assert.Single(Server.State.Table("ConsumerMemberDelete"));
        });

        /// <summary>
        /// Settings' own Log Out clears the session on the device and opens Welcome.
        /// </summary>
        [Fact]
        public void Settings_log_out_opens_Welcome_signed_out() => Run(async () =>
        {
            Tap((await SignInThroughLoginAsync("bruno@example.com", "4321")).CommandSettings);
            var settings = Screen<SettingsViewModel>();
            WaitFor(() => settings.Name == "Bruno Costa" && !settings.IsLoading);

            Tap(settings.CommandSignOut);
            Screen<WelcomeViewModel>();
            Assert.False(Settings.IsLoggedIn);
            Assert.Equal(("", 0), (Settings.ConsumerSessionGUID, Settings.ConsumerID));
        });

        #endregion
    }
}
