// Stand-in for the Acr.UserDialogs package (not served here): alerts, confirms, prompts and action
// sheets are shown as Xamarin.Forms page dialogs (the Page.AlertSignalName, ActionSheetSignalName and
// PromptSignalName messages that a platform, the screen stand-in or a test answers); toasts and the
// loading indicator are written to the console and sent as messages of their own.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Acr.UserDialogs
{
    /// <summary>
    /// The dialogs Gartevik calls.
    /// </summary>
    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IDisposable Toast(ToastConfig config);
        Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null);
        Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null);
        void HideLoading();
    }

    /// <summary>
    /// Entry point: UserDialogs.Instance.
    /// </summary>
    public static class UserDialogs
    {
        /// <summary>
        /// Message sent (sender: the top page) with the ToastConfig of each toast.
        /// </summary>
        public const string ToastSignalName = "Acr.UserDialogs.Toast";

        /// <summary>
        /// Message sent (sender: the top page) with the loading title when the indicator shows, and
        /// with null when it hides.
        /// </summary>
        public const string LoadingSignalName = "Acr.UserDialogs.Loading";

        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();
    }

    /// <summary>
    /// Shows each dialog through the top page of the running Application.
    /// </summary>
    public class UserDialogsImpl : IUserDialogs
    {
        const string DateFormat = "yyyy-MM-dd";
        const string TimeFormat = "hh\\:mm";
        readonly object _loadingLock = new object();

        /// <summary>
        /// True while the loading indicator shows.
        /// </summary>
        public bool IsLoading { get; private set; }

        #region Dialogs

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var args = new AlertArguments(title, message, null, okText ?? "Ok");
            MessagingCenter.Send(TopPage(), Page.AlertSignalName, args);
            return args.Result.Task;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var args = new AlertArguments(title, message, okText ?? "Ok", cancelText ?? "Cancel");
            MessagingCenter.Send(TopPage(), Page.AlertSignalName, args);
            return args.Result.Task;
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            // An empty label means no such button.
            var args = new ActionSheetArguments(title, string.IsNullOrEmpty(cancel) ? null : cancel, string.IsNullOrEmpty(destructive) ? null : destructive, buttons ?? new string[0]);
            MessagingCenter.Send(TopPage(), Page.ActionSheetSignalName, args);
            return args.Result.Task;
        }

        public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            var args = new PromptArguments(config.Title, config.Message, config.OkText, config.CancelText, config.Placeholder,
                                           config.MaxLength ?? -1, ToKeyboard(config.InputType), config.Text ?? "");
            MessagingCenter.Send(TopPage(), Page.PromptSignalName, args);
            var text = await args.Result.Task;
            return new PromptResult(text != null, text);
        }

        /// <summary>
        /// Asks for a date as text (yyyy-MM-dd); text that is not a date counts as cancel.
        /// </summary>
        public async Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null)
        {
            var current = selectedDate ?? DateTime.Today;
            var args = new PromptArguments(title, DateFormat, "Ok", "Cancel", DateFormat, -1, Keyboard.Default, current.ToString(DateFormat, CultureInfo.InvariantCulture));
            MessagingCenter.Send(TopPage(), Page.PromptSignalName, args);
            var text = await args.Result.Task;
            if (text != null && DateTime.TryParseExact(text.Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return new DatePromptResult(true, date);
            }
            return new DatePromptResult(false, current);
        }

        /// <summary>
        /// Asks for a time as text (HH:mm); text that is not a time counts as cancel.
        /// </summary>
        public async Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null)
        {
            var current = selectedTime ?? TimeSpan.Zero;
            var args = new PromptArguments(title, "HH:mm", "Ok", "Cancel", "HH:mm", 5, Keyboard.Default, current.ToString(TimeFormat, CultureInfo.InvariantCulture));
            MessagingCenter.Send(TopPage(), Page.PromptSignalName, args);
            var text = await args.Result.Task;
            if (text != null && TimeSpan.TryParseExact(text.Trim(), new[] { TimeFormat, "h\\:mm" }, CultureInfo.InvariantCulture, out var time))
            {
                return new TimePromptResult(true, time);
            }
            return new TimePromptResult(false, current);
        }

        #endregion

        #region Toast and loading

        public IDisposable Toast(ToastConfig config)
        {
            Console.WriteLine("[toast] " + config.Message);
            MessagingCenter.Send(TopPage(), UserDialogs.ToastSignalName, config);
            return new NoDispose();
        }

        public void ShowLoading(string title = null)
        {
            lock (_loadingLock)
            {
                IsLoading = true;
            }
            Console.WriteLine("[loading] " + (title ?? "..."));
            MessagingCenter.Send(TopPage(), UserDialogs.LoadingSignalName, title ?? string.Empty);
        }

        public void HideLoading()
        {
            lock (_loadingLock)
            {
                if (!IsLoading)
                {
                    return;
                }
                IsLoading = false;
            }
            MessagingCenter.Send(TopPage(), UserDialogs.LoadingSignalName, (string)null);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The page in front: the last modal page, else the main page; a detached page when no app runs.
        /// </summary>
        static Page TopPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return new ContentPage();
            }
            return main.Navigation?.ModalStack?.LastOrDefault() ?? main;
        }

        static Keyboard ToKeyboard(InputType inputType)
        {
            switch (inputType)
            {
                case InputType.Email: return Keyboard.Email;
                case InputType.Name: return Keyboard.Text;
                case InputType.Number:
                case InputType.DecimalNumber:
                case InputType.NumericPassword: return Keyboard.Numeric;
                case InputType.Phone: return Keyboard.Telephone;
                case InputType.Url: return Keyboard.Url;
                default: return Keyboard.Default;
            }
        }

        class NoDispose : IDisposable
        {
            public void Dispose()
            {
            }
        }

        #endregion
    }
}
