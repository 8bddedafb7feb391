/*
 * Posts one-time-password requests to generate and validate endpoints, whose URLs join the
 * configured API connection string with the base path given to the base constructor. Validation
 * encrypts the entered code, sends it with the GUID, and shows a translated dialog when the server
 * rejects it. Both methods log any exception before rethrowing it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
namespace Gartevik.MobileConsumer.ViewModels
{
	public class OTPService : BaseDataService<OTPModel>, IOTPService
	{
		public OTPService(IRequestProvider requestProvider)
			: base(requestProvider, "api/OTP", false, false)
		{
		}

		public async Task<OTPResult> Generate_OTP(OTPModel otp)
		{
			try
			{
				string url = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "generate/v2");
				return await _requestProvider.PostAsync<OTPResult>(url, otp);
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		public async Task<OTPResult> Validate_OTP(Guid guid, string otpClear)
		{
			try
			{
				string encryptedOtp = Encryption.Encrypt(otpClear, "OTP_ENCRYPTION_KEY_PLACEHOLDER");
				string url = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "validate/v2");

				OTPResult res = await _requestProvider.PostAsync<OTPResult>(url, new OTPModel()
				{
					GUID = guid,
					OTP_Encrypted = encryptedOtp
				});

				// A null response makes this test false, so no dialog appears and null is
				// returned.
				if (res?.IsSuccessful == false)
				{
					// Anything other than true falls through to the invalid-code message.
					if (res.IsExpired == true)
					{
						await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_OTPExpired"), "", "OK");
					}
					else
					{
						await CoreMessageDialog.ShowAsync(Translator.Translate("MSG_OTPInvalid"), "", "OK");
					}
				}

				return res;
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}
	}
}
