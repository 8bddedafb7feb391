// Device/launcher stand-in (stubs/AndroidDevice, not part of the app): the device's dialogs. Alerts,
// confirms, action sheets and prompts reach the platform as Xamarin.Forms' page dialog messages
// (Page.DisplayAlert, DisplayActionSheet, DisplayPromptAsync, and the Acr.UserDialogs stand-in send
// them the same way); the photo picker of the Xamarin.Essentials stand-in asks for a file path.
// Each is printed on the screen and waits for `answer TEXT` (or `back`).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidDevice
{
    /// <summary>
    /// The dialogs on show, oldest first; the oldest is the one answered.
    /// </summary>
    internal static class Dialogs
    {
        #region Fields

        private static readonly object Subscriber = new object();
        private static readonly List<Dialog> Open = new List<Dialog>();

        #endregion

        #region Install

        /// <summary>
        /// Takes the dialogs the app shows from now on.
        /// </summary>
        public static void Install()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => Show(Alert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) => Show(ActionSheet(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, args) => Show(Prompt(args)));
            Xamarin.Essentials.MediaPicker.PathRequested = PickFile;
        }

        private static void Show(Dialog dialog)
        {
            lock (Open)
            {
                Open.Add(dialog);
            }
        }

        /// <summary>
        /// An alert (Accept null: one button, the result is false) or a confirm (true for Accept).
        /// </summary>
        private static Dialog Alert(AlertArguments args)
        {
            var choices = args.Accept == null ? new[] { args.Cancel } : new[] { args.Accept, args.Cancel };
            return new Dialog
            {
                Kind = args.Accept == null ? "alert" : "confirm",
                Title = args.Title,
                Message = args.Message,
                Choices = choices,
                Answer = text =>
                {
                    int choice = Choose(choices, text);
                    if (args.Accept != null && choice < 0)
                    {
                        return false;
                    }
                    args.SetResult(args.Accept != null && choice == 0);
                    return true;
                },
                Cancel = () => args.SetResult(false),
            };
        }

        /// <summary>
        /// An action sheet: the result is the chosen button's text; back gives the cancel button.
        /// </summary>
        private static Dialog ActionSheet(ActionSheetArguments args)
        {
            var choices = new List<string>();
            if (args.Destruction != null)
            {
                choices.Add(args.Destruction);
            }
            choices.AddRange(args.Buttons?.Where(b => b != null) ?? Enumerable.Empty<string>());
            if (args.Cancel != null)
            {
                choices.Add(args.Cancel);
            }

            return new Dialog
            {
                Kind = "action sheet",
                Title = args.Title,
                Choices = choices.ToArray(),
                Answer = text =>
                {
                    int choice = Choose(choices, text);
                    if (choice < 0)
                    {
                        return false;
                    }
                    args.SetResult(choices[choice]);
                    return true;
                },
                Cancel = () => args.SetResult(args.Cancel),
            };
        }

        /// <summary>
        /// A prompt: the answer is the text entered (an empty answer keeps the text shown); back
        /// cancels (null).
        /// </summary>
        private static Dialog Prompt(PromptArguments args)
        {
            return new Dialog
            {
                Kind = "prompt",
                Title = args.Title,
                Message = args.Message + (string.IsNullOrEmpty(args.InitialValue) ? "" : Environment.NewLine + "text: " + args.InitialValue)
                          + (string.IsNullOrEmpty(args.Placeholder) ? "" : Environment.NewLine + "(" + args.Placeholder + ")"),
                Choices = new[] { "TEXT  (" + args.Accept + ")" },
                Answer = text =>
                {
                    args.SetResult(text.Length == 0 ? args.InitialValue ?? "" : text);
                    return true;
                },
                Cancel = () => args.SetResult(null),
            };
        }

        /// <summary>
        /// The photo picker: the answer is the path of a file on this machine.
        /// </summary>
        private static Task<string> PickFile(string title)
        {
            var result = new TaskCompletionSource<string>();
            Show(new Dialog
            {
                Kind = "pick a file",
                Title = title,
                Choices = new[] { "PATH" },
                Answer = text =>
                {
                    result.TrySetResult(text);
                    return true;
                },
                Cancel = () => result.TrySetResult(null),
            });
            return result.Task;
        }

        /// <summary>
        /// The index of the choice the text names (its text, ignoring case, or its number from 1);
        /// -1 when none.
        /// </summary>
        private static int Choose(IList<string> choices, string text)
        {
            for (int i = 0; i < choices.Count; i++)
            {
                if (string.Equals(choices[i]?.Trim(), text, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return int.TryParse(text, out int number) && number >= 1 && number <= choices.Count ? number - 1 : -1;
        }

        #endregion

        #region Screen

        /// <summary>
        /// True while a dialog waits for an answer.
        /// </summary>
        public static bool IsOpen
        {
            get
            {
                lock (Open)
                {
                    return Open.Count > 0;
                }
            }
        }

        /// <summary>
        /// Prints the dialog in front, over the page.
        /// </summary>
        public static void Render(StringBuilder text)
        {
            Dialog dialog;
            int waiting;
            lock (Open)
            {
                dialog = Open.FirstOrDefault();
                waiting = Open.Count - 1;
            }
            if (dialog == null)
            {
                return;
            }

            text.AppendLine("  +--- " + dialog.Kind + (string.IsNullOrEmpty(dialog.Title) ? "" : ": " + dialog.Title));
            foreach (string line in (dialog.Message ?? "").Split('\n'))
            {
                if (line.Trim().Length > 0)
                {
                    text.AppendLine("  |  " + line.TrimEnd());
                }
            }
            string choices = string.Join("  ", dialog.Choices.Select((c, i) => dialog.Choices.Length > 1 ? (i + 1) + " " + c : c));
            text.AppendLine("  +--- answer " + choices + (waiting > 0 ? "   (" + waiting + " more waiting)" : ""));
        }

        /// <summary>
        /// Answers the dialog in front. Returns null when it took the answer, else what to say.
        /// </summary>
        public static string Answer(string text)
        {
            Dialog dialog;
            lock (Open)
            {
                dialog = Open.FirstOrDefault();
            }
            if (dialog == null)
            {
                return "no dialog is open";
            }
            if (!dialog.Answer(text.Trim()))
            {
                return "answer one of: " + string.Join(", ", dialog.Choices);
            }
            Close(dialog);
            return null;
        }

        /// <summary>
        /// The back key on a dialog: cancels it. False when none is open.
        /// </summary>
        public static bool Cancel()
        {
            Dialog dialog;
            lock (Open)
            {
                dialog = Open.FirstOrDefault();
            }
            if (dialog == null)
            {
                return false;
            }
            dialog.Cancel();
            Close(dialog);
            return true;
        }

        private static void Close(Dialog dialog)
        {
            lock (Open)
            {
                Open.Remove(dialog);
            }
        }

        #endregion

        /// <summary>
        /// A dialog on show.
        /// </summary>
        private class Dialog
        {
            public string Kind { get; set; }
            public string Title { get; set; }
            public string Message { get; set; }
            public string[] Choices { get; set; }

            /// <summary>
            /// Takes an answer; false when it names no choice.
            /// </summary>
            public Func<string, bool> Answer { get; set; }

            public Action Cancel { get; set; }
        }
    }
}
