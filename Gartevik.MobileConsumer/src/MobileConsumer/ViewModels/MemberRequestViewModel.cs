/*
 * Runs a multi-step member sign-up: the user enters an e-mail, receives a one-time code from
 * OTPService and types it back, fills in first and last name, then picks a membership, an age
 * group and a price before a MemberRequest is submitted. The current step is stored as an int and
 * exposed as a MemberRequestStep enum. Next moves forward after validating, and GoBackAsync moves
 * back one value. Most handlers return early while the inherited IsBusy flag is set, which stops
 * overlapping taps. Membership choice cascades from membership to age group to price, and a level
 * with a single option is chosen automatically. The Licence loaded with the memberships decides
 * which consent boxes must be ticked.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Core.Validations;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Views;
using Gartevik.Shared.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class MemberRequestViewModel : ViewModelBase
    {
        private int _currentMemberRequestStep;
        /// <summary>
        /// The step is kept as an int. The setter raises change notifications for both names, so
        /// bindings to either form update. GoBackAsync and LoadMemberships decrement this value,
        /// which means going back always lands on the enum member whose value is one lower.
        /// </summary>
        public int CurrentMemberRequestStep
        {
            get => _currentMemberRequestStep;
            set
            {
                _currentMemberRequestStep = value;
                OnPropertyChanged(nameof(CurrentMemberRequestStep));
                OnPropertyChanged(nameof(CurrentMemberRequestStepEnum));
            }
        }

        /// <summary>
        /// A plain cast with no range check. An int that matches no defined member yields an
        /// unnamed enum value rather than an error.
        /// </summary>
        public MemberRequestStep CurrentMemberRequestStepEnum
        {
            get => (MemberRequestStep)CurrentMemberRequestStep;
        }

        private ValidatableObject<string> _email;
        public ValidatableObject<string> Email
        {
            get { return _email; }
            set { _email = value; OnPropertyChanged(); }
        }

        private string _otpInput;
        public string OTPInput
        {
            get { return _otpInput; }
            set { _otpInput = value; OnPropertyChanged(); }
        }

        private ValidatableObject<string> _pin;
        public ValidatableObject<string> PIN
        {
            get { return _pin; }
            set { _pin = value; OnPropertyChanged(); }
        }
        private readonly IOTPService OTPService;
        private readonly ILicenceService LicenceService;
        private readonly IMembershipService MembershipService;
        private readonly IMembershipAgeGroupService MembershipAgeGroupService;
        private readonly IMembershipPriceService MembershipPriceService;
        /// <summary>
        /// Every ValidatableObject is created before AddValidations runs, because AddValidations
        /// attaches rules through the backing fields. If it ran first, the first null field would
        /// throw and the handler below would absorb the exception, leaving no rules attached.
        /// </summary>
        public MemberRequestViewModel(INavigationService navigationService,
            IOTPService otpService,
            IMembershipService membershipService,
            IMembershipAgeGroupService membershipAgeGroupService,
            IMembershipPriceService membershipPriceService,
            ILicenceService licenceService) : base(navigationService)
        {
            try
            {
                OTPService = otpService;
                MembershipService = membershipService;
                MembershipAgeGroupService = membershipAgeGroupService;
                MembershipPriceService = membershipPriceService;
                LicenceService = licenceService;
                Email = new ValidatableObject<string>();
                PIN = new ValidatableObject<string>();
                Name = new ValidatableObject<string>();
                FirstName = new ValidatableObject<string>();
                LastName = new ValidatableObject<string>();
                Address = new ValidatableObject<string>();
                Mobile = new ValidatableObject<string>();
                AddValidations();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private ValidatableObject<string> _name;
        public ValidatableObject<string> Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(); }
        }

        private ValidatableObject<string> _firstName;
        public ValidatableObject<string> FirstName
        {
            get { return _firstName; }
            set { _firstName = value; OnPropertyChanged(); }
        }

        private ValidatableObject<string> _lastName;
        public ValidatableObject<string> LastName
        {
            get { return _lastName; }
            set { _lastName = value; OnPropertyChanged(); }
        }

        private ValidatableObject<string> _address;
        public ValidatableObject<string> Address
        {
            get { return _address; }
            set { _address = value; OnPropertyChanged(); }
        }

        private ValidatableObject<string> _mobile;
        public ValidatableObject<string> Mobile
        {
            get { return _mobile; }
            set { _mobile = value; OnPropertyChanged(); }
        }

        private bool _isAgreeTermsAndConditions;
        public bool IsAgreeTermsAndConditions
        {
            get { return _isAgreeTermsAndConditions; }
            set { _isAgreeTermsAndConditions = value; OnPropertyChanged(); OnPropertyChanged(nameof(CanCreateAccount)); }
        }

        private bool _isAgreePrivacyPolicy;
        public bool IsAgreePrivacyPolicy
        {
            get { return _isAgreePrivacyPolicy; }
            set { _isAgreePrivacyPolicy = value; OnPropertyChanged(); OnPropertyChanged(nameof(CanCreateAccount)); }
        }

        /// <summary>
        /// Consent is only required for documents the licence actually provides. For example, a
        /// licence with a privacy URL and no terms URL makes this equal IsAgreePrivacyPolicy. While
        /// Licence is still null, both Has checks are false and this returns true.
        /// </summary>
        public bool CanCreateAccount
        {
            get
            {
                return (IsAgreePrivacyPolicy || !HasPrivacyPolicy)
                    && (IsAgreeTermsAndConditions || !HasTermsAndConditions);
            }
        }
        /// <summary>
        /// Setting this also raises IsOtpGenerated, so anything bound to whether a code exists
        /// refreshes together with it.
        /// </summary>
        private OTPResult _otpResult;
        public OTPResult OtpResult
        {
            get { return _otpResult; }
            set { _otpResult = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsOtpGenerated)); }
        }

        /// <summary>
        /// Both the result and its OTPObject must be present. VerifyOtp relies on this before it
        /// reads OTPObject.GUID.
        /// </summary>
        public bool IsOtpGenerated => OtpResult != null && OtpResult.OTPObject != null;

        private List<Membership> _memberships;
        public List<Membership> Memberships
        {
            get { return _memberships; }
            set { _memberships = value; OnPropertyChanged(); }
        }

        private List<MembershipAgeGroup> _membershipAgeGroups;
        private List<MembershipPrice> _membershipPrices;

        private bool _isLoadingMemberships;
        public bool IsLoadingMemberships
        {
            get { return _isLoadingMemberships; }
            set { _isLoadingMemberships = value; OnPropertyChanged(); }
        }


        private Membership _selectedMembership;
        public Membership SelectedMembership
        {
            get { return _selectedMembership; }
            set { _selectedMembership = value; OnPropertyChanged(); }
        }

        private MembershipAgeGroup _selectedMembershipAgeGroup;
        public MembershipAgeGroup SelectedMembershipAgeGroup
        {
            get { return _selectedMembershipAgeGroup; }
            set { _selectedMembershipAgeGroup = value; OnPropertyChanged(); }
        }

        private MembershipPrice _membershipPrice;
        public MembershipPrice SelectedMembershipPrice
        {
            get { return _membershipPrice; }
            set { _membershipPrice = value; OnPropertyChanged(); }
        }


        /// <summary>
        /// The setter raises the two Has flags and CanCreateAccount, because all three are computed
        /// from the licence URLs.
        /// </summary>
        private Licence _licence;
        public Licence Licence
        {
            get { return _licence; }
            set
            {
                _licence = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasPrivacyPolicy));
                OnPropertyChanged(nameof(HasTermsAndConditions));
                OnPropertyChanged(nameof(CanCreateAccount));
            }
        }

        /// <summary>
        /// A null Licence or an empty URL both count as no document, so no consent is needed for
        /// it.
        /// </summary>
        public bool HasPrivacyPolicy => !string.IsNullOrEmpty(Licence?.UrlPrivacyPolicy);
        public bool HasTermsAndConditions => !string.IsNullOrEmpty(Licence?.UrlTermsAndConditions);

        private bool _isMembershipExpanded;
        public bool IsMembershipExpanded
        {
            get { return _isMembershipExpanded; }
            set { _isMembershipExpanded = value; OnPropertyChanged(); }
        }

        private bool _isAgeGroupExpanded;
        public bool IsAgeGroupExpanded
        {
            get { return _isAgeGroupExpanded; }
            set { _isAgeGroupExpanded = value; OnPropertyChanged(); }
        }

        private bool _isPriceExpanded;
        public bool IsPriceExpanded
        {
            get { return _isPriceExpanded; }
            set { _isPriceExpanded = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Each read of a command property builds a new Command around the handler. The handlers
        /// are async void, so Execute returns before their awaited work finishes.
        /// </summary>
        public ICommand CommandGenerateOTP
        {
            get
            {
                return new Command(() =>
                {
                    GenerateOTP();
                });
            }
        }
        public ICommand CommandVerifyOtp
        {
            get
            {
                return new Command(() =>
                {
                    VerifyOtp();
                });
            }
        }
        public ICommand CommandNext
        {
            get
            {
                // The parameter is the target step itself, not an offset, and Next validates
                // according to which step is requested.
                return new Command<MemberRequestStep>((param) =>
                {
                    Next(param);
                });
            }
        }
        public ICommand CommandCreateAccount
        {
            get
            {
                return new Command((param) =>
                {
                    CreateAccount();
                });
            }
        }
        public ICommand CommandTermsAndConditions
        {
            get
            {
                return new Command((param) =>
                {
                    TermsAndConditions();
                });
            }
        }
        public ICommand CommandPrivacyPolicy
        {
            get
            {
                return new Command((param) =>
                {
                    PrivacyPolicy();
                });
            }
        }

        public ICommand EmailTextChangedCommand
        {
            get
            {
                return new Command(() =>
                {
                    EmailTextChanged();
                });
            }
        }
        /// <summary>
        /// Text changes in the code field call VerifyOtp directly, so verification is attempted as
        /// the user types once the input is long enough.
        /// </summary>
        public ICommand CommandOtpTextChanged
        {
            get
            {
                return new Command(() =>
                {
                    VerifyOtp();
                });
            }
        }
        public ICommand ValidatePINCommand
        {
            get
            {
                return new Command(() =>
                {
                    ValidatePIN();
                });
            }
        }
        public ICommand ValidateNameCommand
        {
            get
            {
                return new Command(() =>
                {
                    ValidateName();
                });
            }
        }
        /// <summary>
        /// On the Account step, back leaves the page through base navigation. On any other step it
        /// stays on the page and lowers the step by one.
        /// </summary>
        public override async Task GoBackAsync([CanBeNull] object parameter = null, bool isAnimated = true)
        {
            try
            {
                if (CurrentMemberRequestStepEnum == MemberRequestStep.Account)
                {
                    await base.GoBackAsync(parameter, isAnimated);
                    return;
                }

                if (CurrentMemberRequestStepEnum == MemberRequestStep.OTP)
                {
                    // Leaving the OTP step discards the generated code, so returning to it needs a
                    // fresh GenerateOTP before VerifyOtp will run.
                    OtpResult = null;
                }
                CurrentMemberRequestStep--;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

        }
        /// <summary>
        /// IsBusy blocks repeated taps while the step change, and any membership loading, is in
        /// progress. The step is set only if every check for the requested step passes.
        /// </summary>
        private async void Next(MemberRequestStep nextStep)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                if (nextStep == MemberRequestStep.OTP)
                {
                    // Moving to the OTP step this way only checks the e-mail format and does not
                    // generate a code.
                    if (!ValidateEmail()) return;
                }
                else if (nextStep == MemberRequestStep.Membership)
                {
                    if (!ValidateProfile()) return;

                    // LoadMemberships returns false for a null or empty list, which shows the
                    // generic error here. When it throws, it has already lowered the step and the
                    // catch below handles the exception.
                    bool membershipsLoaded = await LoadMemberships();
                    if (!membershipsLoaded)
                    {
                        await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_ErrorOccured"), Translator.Translate("Error"), "OK");
                        return;
                    }
                }
                CurrentMemberRequestStep = (int)nextStep;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally { IsBusy = false; }


        }
        /// <summary>
        /// Unlike the other handlers this does not check IsBusy. It uses only IsLoading.
        /// </summary>
        private async void GenerateOTP()
        {
            try
            {
                if (!ValidateEmail()) return;

                IsLoading = true;
                // The old result is cleared before the request, so IsOtpGenerated stays false
                // while it is in flight and VerifyOtp cannot use a stale code.
                OtpResult = null;
                var generatedOtp = await OTPService.Generate_OTP(new OTPModel { Email = Email.Value.Trim() });
                OtpResult = generatedOtp;
                // Moves to the OTP step only when the service returned a result. A null result leaves
                // the user on the e-mail step with no message.
                if (generatedOtp != null) CurrentMemberRequestStep = (int)MemberRequestStep.OTP;

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// The browser opens only when the licence supplies a non-empty URL. IsBusy prevents a
        /// second tap from opening it again while the first call is awaited.
        /// </summary>
        private async void TermsAndConditions()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                if (HasTermsAndConditions)
                {
                    await Browser.OpenAsync(Licence.UrlTermsAndConditions);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally { IsBusy = false; }
        }
        private async void PrivacyPolicy()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                if (HasPrivacyPolicy)
                {
                    await Browser.OpenAsync(Licence.UrlPrivacyPolicy);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally { IsBusy = false; }
        }
        /// <summary>
        /// The same rule as CanCreateAccount is checked again here, so running the command directly
        /// cannot skip consent. Name validation runs first and shows its messages even when consent
        /// is missing.
        /// </summary>
        private async void CreateAccount()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                if (!ValidateName()) return;
                if ((!IsAgreePrivacyPolicy && HasPrivacyPolicy) || (!IsAgreeTermsAndConditions && HasTermsAndConditions))
                {
                    return;
                }

                const int accountTypeID = 5; // Member Account Type ID
                // Both parts are trimmed and joined with one space, and a null part becomes empty.
                // For example, first name " Ann " with a null last name gives "Ann " with a
                // trailing space.
                string name = string.Concat(FirstName.Value.EmptyIfNull().Trim(), " ", LastName.Value.EmptyIfNull().Trim());
                // The selection IDs are nullable. Any level the user never picked is sent as null.
                MemberRequest model = new MemberRequest(accountTypeID)
                {
                    Email = Email.Value.EmptyIfNull().Trim(),
                    Mobile = Mobile.Value.EmptyIfNull().Trim(),
                    Name = name,
                    Address = Address.Value.EmptyIfNull().Trim(),
                    MembershipID = SelectedMembership?.ID,
                    MembershipAgeGroupID = SelectedMembershipAgeGroup?.ID,
                    MembershipPriceID = SelectedMembershipPrice?.ID
                };
                IsLoading = true;

                // The service is resolved from ViewModelLocator on each call instead of being
                // injected through the constructor.
                MemberRequestResult result = await ViewModelLocator.Resolve<IMemberRequestService>().Insert<MemberRequestResult>(model);
                // A null result, or one that is invalid with neither duplicate flag set, does
                // nothing, and the user stays on the form.
                if (result != null)
                {
                    if (result.IsValid)
                    {
                        // The page is replaced before the success dialog is awaited, so the
                        // message appears over the welcome view.
                        GoToWelcomeView();
                        await CoreMessageDialog.ShowAsync(result.MessageContent, result.MessageTitle, "OK");
                    }
                    else if (result.IsEmailDuplicate)
                    {
                        // For a duplicate e-mail, confirming the dialog goes to the welcome view,
                        // and declining it leaves the form open for editing.
                        if (await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_EmailDuplicate"), "", null, null))
                            GoToWelcomeView();
                    }
                    else if (result.IsMobileDuplicate)
                    {
                        if (await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_MobileDuplicate"), "", null, null))
                            GoToWelcomeView();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clears every view model held by ViewModelLocator, then replaces the app's root page with
        /// a new navigation stack. The sign-up pages cannot be reached with back afterwards.
        /// </summary>
        private void GoToWelcomeView()
        {
            try
            {
                ViewModelLocator.CleanupAll();
                Application.Current.MainPage = new NavigationPage(new WelcomeView());
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Changing the address invalidates any code issued for the previous one. Clearing
        /// OtpResult and OTPInput forces a new GenerateOTP before VerifyOtp will run again.
        /// </summary>
        private void EmailTextChanged()
        {
            try
            {
                OtpResult = null;
                OTPInput = string.Empty;
                ValidateEmail();
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }

        /// <summary>
        /// The outer guard returns without touching IsBusy. After a validation attempt the entered
        /// code is cleared whether or not it succeeded, so a wrong code empties the field.
        /// </summary>
        private async void VerifyOtp()
        {
            try
            {
                // For example, "123" returns here with no service call, while "1234" is sent. The
                // e-mail must still pass its rule.
                if (IsBusy || !IsOtpGenerated || !ValidateEmail() || string.IsNullOrEmpty(OTPInput) || OTPInput.Length < 4)
                {
                    return;
                }
                IsBusy = true;
                try
                {
                    IsLoading = true;

                    // The code is checked against the GUID of the generated OTP, not against the
                    // e-mail address.
                    var otpResult = await OTPService.Validate_OTP(OtpResult.OTPObject.GUID, OTPInput);

                    if (otpResult?.IsSuccessful ?? false)
                    {
                        // IsBusy is reset before calling Next because Next returns immediately
                        // when IsBusy is set. For the Profile step Next has nothing to await, so
                        // it sets the step and clears IsBusy before control returns here.
                        IsLoading = false;
                        IsBusy = false;
                        Next(MemberRequestStep.Profile);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                }
                finally { IsLoading = false; }
                // This runs after both a success and a handled failure, so the field is empty in
                // either case.
                OTPInput = string.Empty;

            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally { IsBusy = false; }
        }
        /// <summary>
        /// A throwing validator counts as invalid, and the exception goes to the handler instead of
        /// propagating.
        /// </summary>
        private bool ValidateEmail()
        {
            try
            {
                return _email.Validate();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return false;
            }
        }
        /// <summary>
        /// Unlike the other validators, this logs and rethrows. Next's catch then reports the
        /// exception and the step does not change.
        /// </summary>
        private bool ValidateProfile()
        {
            try
            {
                if (!ValidateName()) return false;
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private bool ValidatePIN()
        {
            try
            {
                return _pin.Validate();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return false;
            }
        }
        /// <summary>
        /// Both fields are validated before the results are combined, so each field shows its own
        /// message even when the first one fails.
        /// </summary>
        private bool ValidateName()
        {
            try
            {
                bool isFirstNameValid = _firstName.Validate();
                bool isLastNameValid = _lastName.Validate();

                if (isFirstNameValid && isLastNameValid) return true;
                else return false;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return false;
            }
        }
        /// <summary>
        /// Name receives a rule, but ValidateName checks only FirstName and LastName. Address and
        /// Mobile receive no rules.
        /// </summary>
        private void AddValidations()
        {
            try
            {
                _email.Validations.Add(new IsEmailRule<string> { ValidationMessage = Translator.Translate("MSG_InvalidEmail") });
                _pin.Validations.Add(new IsPinMinimumLengthRule<string> { ValidationMessage = Translator.Translate("MSG_InvalidPIN") });

                _name.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Translator.Translate("MSG_InvalidName") });
                _firstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Translator.Translate("MSG_InvalidFirstName") });
                _lastName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Translator.Translate("MSG_InvalidLastName") });
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
        /// <summary>
        /// Returns true only when at least one membership was loaded. On an exception it lowers the
        /// step by one and rethrows for the caller to handle. The loading dialog is hidden in every
        /// case.
        /// </summary>
        private async Task<bool> LoadMemberships()
        {
            try
            {
                CoreMessageDialog.ShowLoading(Translator.Translate("LOADING_Memberships"));
                IsLoadingMemberships = true;
                IsMembershipExpanded = false;
                IsAgeGroupExpanded = false;

                // Earlier selections are cleared before loading, so a reload never keeps an ID
                // that belongs to a previous list.
                Memberships = new List<Membership>();
                SelectedMembership = null;
                SelectedMembershipAgeGroup = null;
                SelectedMembershipPrice = null;

                // The licence is fetched here rather than in the constructor, so the consent
                // requirements are known only after this step has run.
                this.Licence = await LicenceService.GetRecord();

                var memberships = await MembershipService.GetAllAsync_WithAgeGroupsAndPrices(true);
                if (memberships != null)
                {
                    Memberships = memberships;
                    if (Memberships.Count > 0)
                    {
                        // Only the membership list is opened. The age group and price lists stay
                        // closed until a choice is made.
                        IsMembershipExpanded = true;
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                // This lowers the step by one from wherever it currently is, even though Next has
                // not yet set the Membership step.
                CurrentMemberRequestStep--;
                throw e;
            }
            finally
            {
                IsLoadingMemberships = false;
                CoreMessageDialog.HideLoading();
            }
        }

        /// <summary>
        /// These commands receive the tapped model item as a typed parameter and pass it to the
        /// matching handler.
        /// </summary>
        public ICommand CommandMembershipTapped => new Command<Membership>((param) => OnMembershipTapped(param));
        public ICommand CommandAgeGroupTapped => new Command<MembershipAgeGroup>((param) => OnMembershipAgeGroupTapped(param));
        public ICommand CommandPriceTapped => new Command<MembershipPrice>((param) => OnMembershipPriceTapped(param));

        /// <summary>
        /// Both are settable and may be null. The handlers invoke them with null-conditional calls,
        /// so nothing happens when they are unset.
        /// </summary>
        public ICommand AgeGroupsForceUpdateSizeCommand { get; set; }
        public ICommand PricesForceUpdateSizeCommand { get; set; }

        private void RefreshMembershipPrice()
        {
        }
        /// <summary>
        /// Selection flags are cleared from the top down. Age groups under the previously selected
        /// membership are cleared first, then the membership itself, so no nested item stays
        /// flagged when the membership changes.
        /// </summary>
        private void OnMembershipTapped(Membership param)
        {
            if (IsBusy) return;
            try
            {
                Memberships
                .Where(x => x.IsSelected)
                .SelectMany(m => m.AgeGroups)
                .Where(x => x.IsSelected)
                .ToList()
                .ForEach(m => m.IsSelected = false);

                Memberships.Where(x => x.IsSelected)
                .ToList()
                .ForEach(m => m.IsSelected = false);

                // The age group and price are reset because they belonged to the previous
                // membership.
                param.IsSelected = true;
                SelectedMembership = param;
                SelectedMembershipAgeGroup = null;
                SelectedMembershipPrice = null;

                AgeGroupsForceUpdateSizeCommand?.Execute(null);
                this.IsMembershipExpanded = false;

                // With exactly one age group, it is selected at once, and that call may select a
                // price in the same way. With zero or several groups, the age group list is opened
                // instead.
                if (param.AgeGroups.Count == 1)
                {
                    OnMembershipAgeGroupTapped(param.AgeGroups.FirstOrDefault());
                }
                else
                {
                    IsAgeGroupExpanded = true;
                    RefreshMembershipPrice();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Requires SelectedMembership to be set. It is read at once to clear the sibling groups
        /// and their prices.
        /// </summary>
        private void OnMembershipAgeGroupTapped(MembershipAgeGroup param)
        {
            if (IsBusy) return;
            try
            {
                // Prices under the previously selected age group are cleared before every group's
                // flag is reset, so the old group's price cannot stay marked.
                SelectedMembership.AgeGroups.Where(x => x.IsSelected).SelectMany(m => m.Prices)
                    .Where(x => x.IsSelected).ToList().ForEach(x =>
                    {
                        x.IsSelected = false;
                    });
                SelectedMembership.AgeGroups.ForEach(m => m.IsSelected = false);
                param.IsSelected = true;
                SelectedMembershipAgeGroup = param;
                SelectedMembershipPrice = null;

                PricesForceUpdateSizeCommand?.Execute(null);
                this.IsAgeGroupExpanded = false;
                // A single price is chosen automatically. Otherwise the price list is opened for
                // the user to pick from.
                if (param.Prices.Count == 1)
                {
                    OnMembershipPriceTapped(param.Prices.FirstOrDefault());
                }
                else
                {
                    IsPriceExpanded = true;
                    RefreshMembershipPrice();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

        }
        /// <summary>
        /// Requires SelectedMembershipAgeGroup to be set, because every price in that group is
        /// unmarked before the tapped one is marked.
        /// </summary>
        private void OnMembershipPriceTapped(MembershipPrice param)
        {
            if (IsBusy) return;
            try
            {
                SelectedMembershipAgeGroup.Prices.ForEach(m => m.IsSelected = false);
                param.IsSelected = true;
                SelectedMembershipPrice = param;
                IsPriceExpanded = false;
                RefreshMembershipPrice();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
