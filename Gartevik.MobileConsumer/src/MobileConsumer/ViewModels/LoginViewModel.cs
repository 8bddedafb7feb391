/*
 * Backs the login screen: two validated text fields, email sign-in, password recovery, guest entry
 * and the logo choice for the current theme. Sign-in validates both fields, stores the trimmed
 * identifier and encrypted password in the settings, asks the session service to log in, and on
 * success replaces the main page with a fresh shell and clears the cached login view model.
 * InitializeAsync handles a successful one-time-password result from recovery, either showing an
 * account-not-found message or moving to the PIN change screen in recovery mode.
 */
using System;
using System.Threading.Tasks;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using System.Windows.Input;
using Xamarin.Forms;
using Gartevik.MobileConsumer.Services;
using Gartevik.Core.Validations;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Gartevik.Shared.Helpers;

namespace Gartevik.MobileConsumer.ViewModels
{

	public class LoginViewModel : ViewModelBase
	{
		#region VARIABLES

		private ValidatableObject<string> _userName;
		private ValidatableObject<string> _password;
		private bool _isMock;

		private readonly IConsumerSessionService _consumerSessionService;

		#endregion

		#region PROPERTIES

		public ValidatableObject<string> UserName
		{
			get { return _userName; }
			set { _userName = value; OnPropertyChanged("UserName"); }
		}

		public ValidatableObject<string> Password
		{
			get { return _password; }
			set { _password = value; OnPropertyChanged("Password"); }
		}

		public bool IsMock
		{
			get { return _isMock; }
			set { _isMock = value; OnPropertyChanged("IsMock"); }
		}

		#endregion

		#region COMMANDS

		public ICommand CommandSignIn => new Command(async () => await SignInAsync(SystemLoginType.Email));
		public ICommand CommandForgotPassword => new Command(async () => await ForgotPasswordAsync());
		public ICommand CommandContinueAsGuest => new Command(async () => await ContinueAsGuestAsync());
		public ICommand ValidateUserNameCommand => new Command(() => ValidateUserName());
		public ICommand ValidatePasswordCommand => new Command(() => ValidatePassword());
		public ICommand CommandSignUp => new Command(() => SignUp());

		#endregion

		#region VIEW PROPERTIES
		public string LogoSource
		{
			get
			{
				// In dark mode white is the default and black is used only when UseBlackLogo is
				// set without UseWhiteLogo; in light mode black is the default unless UseWhiteLogo
				// is set.
				if (ApplicationData.DarkModeEnabled)
				{
					if (ApplicationData.UseWhiteLogo)
					{
						return "logo_white.png";
					}
					else if (ApplicationData.UseBlackLogo)
					{
						return "logo_black.png";
					}
					else
					{
						return "logo_white.png";
					}
				}
				else
				{
					return (ApplicationData.UseWhiteLogo) ? "logo_white.png" : "logo_black.png";
				}
			}
		}

		public string AppVersion => Functions.GetApplicationVersion();
		#endregion

		public LoginViewModel(INavigationService navigationService,
						IConsumerSessionService consumerSessionService) :
			base(navigationService)
		{
			try
			{

				_consumerSessionService = consumerSessionService;
				_userName = new ValidatableObject<string>();
				_password = new ValidatableObject<string>();

				// Both ValidatableObject instances have to exist before AddValidations attaches
				// rules to them.
				AddValidations();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}


		public override async Task InitializeAsync(object navigationData)
		{
			try
			{
				// Only a successful OTP result is acted on; any other navigation data goes
				// straight to the base initialization.
				if (navigationData is OTPResult OTPResult && OTPResult.IsSuccessful)
				{
					if (!OTPResult.ConsumerGUID.HasValue)
					{

						//couldn't find this Email
						Core.Services.CoreMessageDialog.Show(Translator.Translate("MSG_AccountNotFound"),
																	Translator.Translate("MSG_AccountNotFound_Title"),
																	"OK");
						//I preferred to keep the email input on the login screen
					}
					else
					{
						// The PIN screen receives the recovered account's GUID, the email it was
						// found by and the OTP GUID.
						ChangePinViewModelParameter param = new ChangePinViewModelParameter
						{
							IsRecoveryMode = true,
							Consumer = new Consumer
							{
								GUID = OTPResult.ConsumerGUID.Value,
								Identifier = OTPResult.Email
							},
							OTP_GUID = OTPResult.OTP_GUID
						};

						this.IsLoading = true;
						try
						{
							await this.NavigateToAsync<ChangePinViewModel>(param);
						}
						catch (Exception)
						{
							throw;
						}
						finally
						{
							this.IsLoading = false;
						}
					}
				}

				await base.InitializeAsync(navigationData);
			}
			catch (System.Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}


		private async Task SignInAsync(SystemLoginType type)
		{
			if (IsBusy)
				return;

			try
			{
				IsLoading = true;

				if (type == SystemLoginType.Email)
				{

					// An invalid form returns early; the finally block still clears IsLoading.
					bool isValid = Validate();
					if (!isValid)
					{
						return;
					}

					// LoginAsync receives only the login type, so the trimmed identifier and the
					// encrypted, trimmed password are written to settings before the call.
					string encryptedPassword = Encryption.Encrypt(Password.Value.Trim(), "ENCRYPTION_KEY_PLACEHOLDER");

					App.SettingsService.Identifier = UserName.Value.Trim();
					App.SettingsService.Password = encryptedPassword;
				}

				await _consumerSessionService.LoginAsync(type);

				// Success is read from the settings flag rather than from a return value.
				if (App.SettingsService.IsLoggedIn)
				{
					// The shell view model is cleaned up before a new shell is built, and the
					// login view model after the page swap.
					ViewModelLocator.Cleanup(typeof(AppShellViewModel), true);
					AppShellView AppShellView = new AppShellView();
					Application.Current.MainPage = AppShellView;

					ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			finally
			{
				IsLoading = false;
			}
		}

		private async Task ForgotPasswordAsync()
		{
			if (IsBusy)
				return;
			try
			{
				IsBusy = true;

				// A missing or empty user name passes an empty string to the OTP screen.
				string UserIdentifier = "";

				if (UserName != null && !String.IsNullOrEmpty(UserName.Value))
				{
					UserIdentifier = UserName.Value.Trim();
				}

                await this.NavigateToAsync<OTPViewModel>(UserIdentifier);
            }
			catch (System.Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		private async Task ContinueAsGuestAsync()
		{
			if (IsBusy)
				return;

			try
			{
				IsLoading = true;

				await Task.FromResult(true);

				// Guest entry sets IsLoggedIn before SetGuestUser and then swaps to the shell the
				// same way a real sign-in does.
				App.SettingsService.IsLoggedIn = true;
				App.SettingsService.SetGuestUser();

				ViewModelLocator.Cleanup(typeof(AppShellViewModel), true);
				AppShellView AppShellView = new AppShellView();
				Application.Current.MainPage = AppShellView;

				ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
			}
			catch (System.Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			finally
			{
				IsLoading = false;
			}
		}

		private bool Validate()
		{
			try
			{
				// Both validators run before the results are combined, so each field shows its own
				// message in one pass.
				bool isValidAccount = ValidateUserName();
				bool isValidPassword = ValidatePassword();

				return isValidAccount && isValidPassword;
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		private bool ValidateUserName()
		{
			try
			{
				return _userName.Validate();
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		private bool ValidatePassword()
		{
			try
			{
				return _password.Validate();
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		private void AddValidations()
		{
			try
			{
				// The messages are translated once, when the view model is built.
				_userName.Validations.Add(new IsNotNullOrEmptyRule<string>
				{
					ValidationMessage = Translator.Translate("Email_Mobile") + " " + Translator.Translate("IsRequired")
				});
				_password.Validations.Add(new IsNotNullOrEmptyRule<string>
				{
					ValidationMessage = Translator.Translate("Password") + " " + Translator.Translate("IsRequired")
				});
			}
			catch (System.Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		private async void SignUp()
		{
			if (IsBusy)
				return;

			try
			{
				IsBusy = true;
			}
			catch (System.Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
			finally
			{
				IsBusy = false;
			}
		}
	}
}
