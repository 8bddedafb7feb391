// Device/launcher stand-in (stubs/AndroidDevice, not part of the app): the device's touch, keys and
// system events. Each action line (tap N, type N TEXT, pick N VALUE, back, flyout, answer TEXT,
// wait, push FILE, open-notification N) does what a finger, the back key or Firebase would do, on
// the app's main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.App;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace AndroidDevice
{
    /// <summary>
    /// Reads and runs actions on the screen's numbered elements.
    /// </summary>
    internal class Actions
    {
        #region Fields

        private const string Help =
@"actions:
  tap N                 taps element N (a button, switch, item, tab, toolbar or flyout item; a
                        text inside a tappable frame taps the frame)
  type N TEXT           sets the text of entry/editor N
  pick N VALUE          picker: index (or item text); date: yyyy-MM-dd; time: HH:mm; stepper: number
  back                  the back key (closes a dialog, the flyout or a popup first)
  flyout                opens the Shell flyout (menu)
  answer TEXT           answers the dialog on show (a choice's text or number, or the text asked for)
  wait [SECONDS]        lets timers and pending calls run (default 1 s)
  push FILE             delivers a Firebase message (JSON object of data keys)
  open-notification N   taps notification N
  screen                prints the screen again
  quit";

        private readonly Screen _screen;

        #endregion

        public Actions(Screen screen)
        {
            _screen = screen;
        }

        #region Run

        /// <summary>
        /// Runs one action line and lets the app settle. Returns true when the screen is to be
        /// printed again.
        /// </summary>
        public bool Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = words[0].ToLowerInvariant();
            string rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                if ((verb == "tap" || verb == "type" || verb == "pick" || verb == "flyout") && Dialogs.IsOpen)
                {
                    // A dialog on show takes every touch.
                    Say("a dialog is open: answer it, or back");
                    return false;
                }

                switch (verb)
                {
                    case "tap":
                        Tap(Number(rest));
                        break;
                    case "type":
                        Type(rest);
                        break;
                    case "pick":
                        Pick(rest);
                        break;
                    case "back":
                        Program.OnMain(Back);
                        break;
                    case "flyout":
                        Program.OnMain(Flyout);
                        break;
                    case "answer":
                        string said = null;
                        Program.OnMain(() => said = Dialogs.Answer(rest));
                        if (said != null)
                        {
                            Say(said);
                            return false;
                        }
                        break;
                    case "wait":
                        double seconds = rest.Length > 0 ? double.Parse(rest, CultureInfo.InvariantCulture) : 1;
                        ActivityHost.PumpMainThreadUntil(() => Program.QuitRequested, TimeSpan.FromSeconds(seconds));
                        break;
                    case "push":
                        Push(rest);
                        break;
                    case "open-notification":
                        OpenNotification(Number(rest));
                        break;
                    case "screen":
                        break;
                    case "help":
                        Console.WriteLine(Help);
                        return false;
                    default:
                        Say("unknown action '" + verb + "' (help lists them)");
                        return false;
                }
            }
            catch (Exception ex)
            {
                Say(ex is FormatException || ex is InvalidOperationException ? ex.Message : ex.ToString());
                return false;
            }

            Program.Settle();
            return true;
        }

        private static void Say(string text)
        {
            Console.WriteLine("[device] " + text);
        }

        private static int Number(string text)
        {
            if (!int.TryParse(text.Split(' ')[0], out int number))
            {
                throw new FormatException("a number is missing: '" + text + "'");
            }
            return number;
        }

        private Target Element(int number)
        {
            return _screen[number] ?? throw new InvalidOperationException("there is no element " + number + " on the screen");
        }

        #endregion

        #region Touch

        /// <summary>
        /// A tap on element N: its own tap, else that of the tappable element it lies in.
        /// </summary>
        private void Tap(int number)
        {
            Target target = Element(number);
            while (target.Tap == null && target.Parent != null)
            {
                target = target.Parent;
            }
            if (target.Tap == null)
            {
                throw new InvalidOperationException("nothing happens on a tap at " + number);
            }
            Program.OnMain(target.Tap);
        }

        /// <summary>
        /// Typing: sets the text of an entry, editor or search bar (or entry cell).
        /// </summary>
        private void Type(string rest)
        {
            int number = Number(rest);
            int space = rest.IndexOf(' ');
            string text = space < 0 ? "" : rest.Substring(space + 1);
            object element = Element(number).Element;
            Program.OnMain(() =>
            {
                switch (element)
                {
                    case InputView input:
                        if (!input.IsEnabled || input.IsReadOnly)
                        {
                            throw new InvalidOperationException("element " + number + " takes no text now");
                        }
                        // The keyboard stops at the field's length limit.
                        input.Text = text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                        break;
                    case EntryCell cell:
                        cell.Text = text;
                        break;
                    default:
                        throw new InvalidOperationException("element " + number + " is not a text field");
                }
            });
        }

        /// <summary>
        /// Picking a value: a picker's index (or item text), a date, a time, a stepper or slider value.
        /// </summary>
        private void Pick(string rest)
        {
            int number = Number(rest);
            int space = rest.IndexOf(' ');
            string value = space < 0 ? "" : rest.Substring(space + 1).Trim();
            object element = Element(number).Element;
            Program.OnMain(() =>
            {
                if (element is VisualElement visual && !visual.IsEnabled)
                {
                    throw new InvalidOperationException("element " + number + " is disabled");
                }
                switch (element)
                {
                    case Picker picker:
                        int index = picker.Items.IndexOf(value);
                        if (index < 0 && (!int.TryParse(value, out index) || index < 0 || index >= picker.Items.Count))
                        {
                            throw new InvalidOperationException("pick an index from 0 to " + (picker.Items.Count - 1));
                        }
                        picker.SelectedIndex = index;
                        break;
                    case DatePicker date:
                        date.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        break;
                    case TimePicker time:
                        time.Time = TimeSpan.ParseExact(value, new[] { "h\\:mm", "hh\\:mm" }, CultureInfo.InvariantCulture);
                        break;
                    case Stepper stepper:
                        stepper.Value = double.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case Slider slider:
                        slider.Value = double.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        throw new InvalidOperationException("element " + number + " is not a picker");
                }
            });
        }

        /// <summary>
        /// What a tap on a view with tap gestures does: each recognizer's Tapped and Command.
        /// </summary>
        public static Action Gesture(View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps.Count == 0)
            {
                return null;
            }
            return () =>
            {
                Enabled(view);
                taps.ForEach(tap => tap.SendTapped(view));
            };
        }

        /// <summary>
        /// A button press: Clicked and Command.
        /// </summary>
        public static Action Click(View button)
        {
            return () =>
            {
                Enabled(button);
                var controller = (IButtonController)button;
                controller.SendPressed();
                controller.SendReleased();
                controller.SendClicked();
            };
        }

        public static Action Toggle(View view)
        {
            return () =>
            {
                Enabled(view);
                switch (view)
                {
                    case Switch toggle:
                        toggle.IsToggled = !toggle.IsToggled;
                        break;
                    case CheckBox check:
                        check.IsChecked = !check.IsChecked;
                        break;
                    case RadioButton radio:
                        radio.IsChecked = true;
                        break;
                }
            };
        }

        /// <summary>
        /// A tap on a collection item: selects it (SelectionChanged and SelectionChangedCommand
        /// follow); in multiple selection it is added or taken away.
        /// </summary>
        public static void Select(SelectableItemsView itemsView, object item)
        {
            Enabled(itemsView);
            if (itemsView.SelectionMode == SelectionMode.Single)
            {
                itemsView.SelectedItem = item;
                return;
            }

            var selected = itemsView.SelectedItems.ToList();
            if (!selected.Remove(item))
            {
                selected.Add(item);
            }
            itemsView.UpdateSelectedItems(selected);
        }

        private static void Enabled(VisualElement element)
        {
            if (!element.IsEnabled)
            {
                throw new InvalidOperationException("it is disabled");
            }
            if (element.InputTransparent)
            {
                throw new InvalidOperationException("it takes no touch");
            }
        }

        #endregion

        #region Keys

        /// <summary>
        /// The back key: a dialog is cancelled, the flyout closed, a popup goes back; else the
        /// activity in front gets it (the app's pages first, then the activity closes).
        /// </summary>
        private static void Back()
        {
            if (Dialogs.Cancel())
            {
                return;
            }

            PopupPage popup = Screen.Popup();
            Shell shell = Screen.AppShell();
            if (popup == null && shell != null && shell.FlyoutIsPresented)
            {
                shell.FlyoutIsPresented = false;
            }
            else if (popup != null)
            {
                // A popup that handles the back key itself (overrides OnBackButtonPressed) may keep
                // itself open; any other is closed. Page's own handling is for modal pages.
                bool handlesBack = popup.GetType().GetMethod("OnBackButtonPressed", BindingFlags.NonPublic | BindingFlags.Instance)?.DeclaringType != typeof(Page);
                if (!handlesBack || !popup.SendBackButtonPressed())
                {
                    PopupNavigation.Instance.RemovePageAsync(popup);
                }
            }
            else
            {
                ActivityHost.Back();
            }
        }

        /// <summary>
        /// Swipes the Shell flyout open.
        /// </summary>
        private static void Flyout()
        {
            Shell shell = ActivityHost.Activities.Count > 0 ? Screen.AppShell() : null;
            if (shell == null || shell.FlyoutBehavior == FlyoutBehavior.Disabled)
            {
                throw new InvalidOperationException("this page has no flyout");
            }
            shell.FlyoutIsPresented = true;
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Delivers the Firebase message in a JSON file (an object of data keys) to the app's
        /// messaging service, on a worker thread as Firebase does.
        /// </summary>
        private static void Push(string file)
        {
            var data = new Dictionary<string, string>();
            using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(file)))
            {
                JsonElement root = json.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                {
                    throw new InvalidOperationException(file + " holds no JSON object");
                }
                foreach (JsonProperty property in root.EnumerateObject())
                {
                    data[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                }
            }
            Say("push " + string.Join(", ", data.Select(pair => pair.Key + "=" + pair.Value)));
            Program.OnWorker(() => ActivityHost.DeliverFirebaseMessage(data));
        }

        /// <summary>
        /// Taps notification N: its intent goes to the activity it names.
        /// </summary>
        private static void OpenNotification(int number)
        {
            var posted = ActivityHost.Notifications;
            if (number < 1 || number > posted.Count)
            {
                throw new InvalidOperationException("there is no notification " + number);
            }
            Program.OnMain(() => ActivityHost.OpenNotification(posted[number - 1]));
        }

        #endregion
    }
}
