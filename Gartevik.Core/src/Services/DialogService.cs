/*
 * Static wrappers around Acr.UserDialogs for alerts, confirmations, action sheets, toasts, the
 * loading overlay and date, time and text prompts, plus an instance DialogService that forwards
 * alerts for IDialogService. Most dialog methods call HideLoading first, so a visible loading
 * overlay is removed before the dialog opens. Failures are handled differently per method: some
 * log and rethrow, Show(string) logs and continues, the other Show overloads swallow silently, and
 * ConfirmAsync returns false. Prompts return null when the user cancels.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Xamarin.Forms;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;

namespace Gartevik.Core.Services
{
    /// <summary>
    /// All members are static and go through the shared UserDialogs.Instance, so no instance is
    /// needed.
    /// </summary>
    public class CoreMessageDialog
    {
        /// <summary>
        /// The alert is started but not awaited, so this returns while the dialog is still open.
        /// Only exceptions raised before AlertAsync hands back its task reach the catch, where they
        /// are logged and not passed on.
        /// </summary>
        public static void Show(string content, string title = "", string buttonLabel = "OK")
        {
            try
            {
                HideLoading();
                UserDialogs.Instance.AlertAsync(content, title, buttonLabel);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Each line is followed by Environment.NewLine, so the message ends with a newline, and an
        /// empty sequence shows an empty alert. Any exception, including a null content failing in
        /// foreach, is swallowed without logging.
        /// </summary>
        public static void Show(IEnumerable<string> content, string title = "", string buttonLabel = "OK")
        {
            try
            {
                HideLoading();
                //Concatening IEnumerable to show in one dialog
                var message = "";
                foreach(var line in content)
                {
                    message += line + Environment.NewLine;
                }

                Show(message, title, buttonLabel);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Awaits the alert, so the returned task completes only after the dialog closes. Every
        /// exception is swallowed, so callers never see a failure.
        /// </summary>
        public static async Task ShowAsync(string content, string title = "", string buttonLabel = "OK")
        {
            try
            {
                HideLoading();
                await UserDialogs.Instance.AlertAsync(content, title, buttonLabel);      
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Joins exactly like the synchronous overload: ["a","b"] becomes "a" + NewLine + "b" +
        /// NewLine. It then awaits the string overload, which calls HideLoading a second time.
        /// </summary>
        public static async Task ShowAsync(IEnumerable<string> content, string title = "", string buttonLabel = "OK")
        {
            try
            {
                HideLoading();
                //Concatening IEnumerable to show in one dialog
                var message = "";
                foreach (var line in content)
                {
                    message += line + Environment.NewLine;
                }

                await ShowAsync(message, title, buttonLabel);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only null labels fall back to the translated "Ok" and "Cancel"; an empty string is
        /// passed on as given. The result is true only when the user confirms, and false on cancel
        /// and on any exception alike.
        /// </summary>
        public static async Task<bool> ConfirmAsync(string content, string title = "", string ok = null, string cancel = null)
        {
            try
            {
                if(ok == null)
                {
                    ok = "Ok".Translate();
                }

                if(cancel == null)
                {
                    cancel = "Cancel".Translate();
                }

                HideLoading();
                return await UserDialogs.Instance.ConfirmAsync(content, title, ok, cancel);
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Returns whatever the library reports for the chosen button. Exceptions are logged and
        /// then rethrown to the caller.
        /// </summary>
        public static async Task<string> ActionSheetAsync(string title, string cancel, string destructive, params string[] buttons)
        {
            try
            {
                HideLoading();
                return await UserDialogs.Instance.ActionSheetAsync(title, cancel, destructive, null, buttons);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the other dialog methods, this leaves the loading overlay in place. A null
        /// duration becomes two seconds, and null colors are passed on unchanged.
        /// </summary>
        public static void Toast(string text, TimeSpan? duration = null, ToastPosition position = ToastPosition.Top,
                                 System.Drawing.Color? backgroundColor = null, System.Drawing.Color? textColor = null)
        {
            try
            {
                if(duration == null)
                {
                    duration = TimeSpan.FromSeconds(2);
                }

                UserDialogs.Instance.Toast(new ToastConfig(text)
                {
                    Position = position,
                    Duration = duration.Value,
                    BackgroundColor = backgroundColor,
                    MessageTextColor = textColor
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// currentValue seeds the picker. The picked time comes back only when result.Ok is true,
        /// otherwise null.
        /// </summary>
        public static async Task<TimeSpan?> PromptTimeAsync(string title, TimeSpan? currentValue)
        {
            try
            {
                HideLoading();
                var result = await UserDialogs.Instance.TimePromptAsync(title, currentValue);
                if (result.Ok)
                {
                    return result.Value;
                }

                return null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same flow as PromptTimeAsync: the date is returned on ok and null on cancel.
        /// </summary>
        public static async Task<DateTime?> PromptDateAsync(string title, DateTime? currentValue)
        {
            try
            {
                HideLoading();
                var result = await UserDialogs.Instance.DatePromptAsync(title, currentValue);
                if (result.Ok)
                {
                    return result.Value;
                }

                return null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Null button texts become translated defaults. MaxLength is assigned only when maxLength
        /// has a value, so otherwise the config's own default stays. The entered text comes back on
        /// ok and null on cancel.
        /// </summary>
        public static async Task<string> PromptStringAsync(string message, string title = null, string okText = null,
                                                           string cancelText = null, string initialValue = null,
                                                           InputType inputType = InputType.Default, int? maxLength = null)
        {
            try
            {
                if(okText == null)
                {
                    okText = "Ok".Translate();
                }

                if (cancelText == null)
                {
                    cancelText = "Cancel".Translate();
                }

                HideLoading();
                var promptConfig = new PromptConfig()
                {
                    Message = message,
                    Title = title,
                    Text = initialValue,
                    CancelText = cancelText,
                    OkText = okText,
                    InputType = inputType
                };

                if(maxLength != null)
                {
                    promptConfig.MaxLength = maxLength.Value;
                }
                
                var result = await UserDialogs.Instance.PromptAsync(promptConfig);
                if (result.Ok)
                {
                    return result.Value;
                }

                return null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Opens the overlay that the dialog methods above close through HideLoading before showing
        /// themselves.
        /// </summary>
        public static void ShowLoading(string text = null)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(text);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// A failure rethrown here lands in the calling method's catch. The prompts and
        /// ActionSheetAsync log it again and rethrow, Show(string) logs it, the other Show
        /// overloads swallow it, and ConfirmAsync returns false.
        /// </summary>
        public static void HideLoading()
        {
            try
            {
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }

    /// <summary>
    /// Returns the library's alert task directly, without hiding the loading overlay or catching
    /// exceptions.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            return UserDialogs.Instance.AlertAsync(message, title, buttonLabel);
        }
    }

}
