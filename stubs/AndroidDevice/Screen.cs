// Device/launcher stand-in (stubs/AndroidDevice, not part of the app): the device's display. It
// shows the page in front (popup, modal, navigation or Shell page) as Android's renderers would:
// the page appears when it comes to the front and disappears when it leaves, list and collection
// items get their template's content, and every visible element is printed with a number that the
// actions (tap, type, pick) use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Android.App;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace AndroidDevice
{
    /// <summary>
    /// An element on the screen with its number.
    /// </summary>
    internal class Target
    {
        /// <summary>
        /// The element (a view, cell, toolbar or flyout item); null for a line of text only.
        /// </summary>
        public object Element { get; set; }

        /// <summary>
        /// What a tap does here; null when a tap goes to <see cref="Parent"/>.
        /// </summary>
        public Action Tap { get; set; }

        /// <summary>
        /// The tappable element (frame, list item ...) this one lies in, or null.
        /// </summary>
        public Target Parent { get; set; }
    }

    /// <summary>
    /// Prints the app's front page and keeps its numbered elements.
    /// </summary>
    internal class Screen
    {
        #region Fields

        private const int MaxItems = 60;
        private const int MaxText = 200;
        private const int ShortText = 3;

        /// <summary>
        /// Xamarin.Forms' own lookup of a property's binding (not public).
        /// </summary>
        private static readonly MethodInfo GetContext = typeof(BindableObject).GetMethod("GetContext", BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly List<Target> _targets = new List<Target>();
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private StringBuilder _text = new StringBuilder();
        private Page _shown;
        private bool _bullet;
        private int _inline;
        private int _inlineDepth;
        private Type _inlineType;
        private List<PostedNotification> _notifications = new List<PostedNotification>();

        #endregion

        #region Public

        /// <summary>
        /// The element with number <paramref name="number"/> on the last screen printed, or null.
        /// </summary>
        public Target this[int number] => number >= 1 && number <= _targets.Count ? _targets[number - 1] : null;

        /// <summary>
        /// Brings the page in front on the display (it appears, and the one it covers disappears),
        /// lets the app settle, and prints the screen.
        /// </summary>
        public void Show()
        {
            for (int round = 0; round < 3; round++)
            {
                bool changed = false;
                Program.OnMain(() => changed = UpdateShown());
                if (!changed)
                {
                    break;
                }
                Program.Settle();
            }

            string text = null;
            Program.OnMain(() => text = Render());
            Console.Write(text);
        }

        /// <summary>
        /// The page the app shows (the leaf of its modal or main page), not counting popups.
        /// </summary>
        public static Page AppPage()
        {
            Page main = Xamarin.Forms.Application.Current?.MainPage;
            if (main == null)
            {
                return null;
            }
            return Leaf(main.Navigation.ModalStack.LastOrDefault() ?? main);
        }

        /// <summary>
        /// The top popup, or null.
        /// </summary>
        public static PopupPage Popup()
        {
            return PopupNavigation.Instance.PopupStack.LastOrDefault();
        }

        /// <summary>
        /// The Shell in front (no modal page over it), or null.
        /// </summary>
        public static Shell AppShell()
        {
            Page main = Xamarin.Forms.Application.Current?.MainPage;
            return (main?.Navigation.ModalStack.LastOrDefault() ?? main) as Shell;
        }

        #endregion

        #region Pages

        /// <summary>
        /// The page shown inside a container: a navigation page's current page, a Shell's current
        /// page (its content is made as the Shell renderer makes it), a tabbed page's current tab;
        /// null for a page that holds no other.
        /// </summary>
        private static Page Inner(Page page)
        {
            switch (page)
            {
                case Shell shell:
                    ShellContent content = shell.CurrentItem?.CurrentItem?.CurrentItem;
                    if (content != null)
                    {
                        ((IShellContentController)content).GetOrCreateContent();
                    }
                    return shell.CurrentPage;
                case NavigationPage navigation:
                    return navigation.CurrentPage;
                case FlyoutPage flyout:
                    return flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                case TabbedPage tabbed:
                    return tabbed.CurrentPage;
                default:
                    return null;
            }
        }

        private static Page Leaf(Page page)
        {
            for (Page inner = Inner(page); inner != null && inner != page; inner = Inner(page))
            {
                page = inner;
            }
            return page;
        }

        /// <summary>
        /// The renderers' part: each page on the display is joined to the platform (so its
        /// dialogs are shown), and the front page appears while the one it replaced disappears.
        /// Returns true when the front page changed.
        /// </summary>
        private bool UpdateShown()
        {
            Page main = Xamarin.Forms.Application.Current?.MainPage;
            if (main == null)
            {
                return false;
            }

            var onDisplay = new List<Page> { main };
            onDisplay.AddRange(main.Navigation.ModalStack);
            onDisplay.AddRange(PopupNavigation.Instance.PopupStack);
            foreach (Page page in onDisplay)
            {
                for (Page inner = page; inner != null; inner = Inner(inner))
                {
                    inner.IsPlatformEnabled = true;
                    JoinFocus(inner);
                }
            }

            // A closed app shows no page.
            Page front = ActivityHost.Activities.Count > 0 ? AppPage() : null;
            if (front == _shown)
            {
                return false;
            }
            _shown?.SendDisappearing();
            _shown = front;
            front?.SendAppearing();
            return true;
        }

        /// <summary>
        /// The renderers' part in focus: an element on the display takes the focus it asks for
        /// (Focus() and Unfocus() answer true and set IsFocused).
        /// </summary>
        private static void JoinFocus(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.FocusChangeRequested -= OnFocusChangeRequested;
                visual.FocusChangeRequested += OnFocusChangeRequested;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                JoinFocus(child);
            }
        }

        private static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs args)
        {
            ((IVisualElementController)sender).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, args.Focus);
            args.Result = true;
        }

        #endregion

        #region Render

        private string Render()
        {
            _targets.Clear();
            _text = new StringBuilder();
            _text.AppendLine();

            Page main = Xamarin.Forms.Application.Current?.MainPage;
            PopupPage popup = Popup();
            Shell shell = AppShell();
            if (ActivityHost.Activities.Count == 0)
            {
                _text.AppendLine("== home screen ==  (the app is closed)");
                Add(null, 0, "app icon: Gartevik", () => ActivityHost.StartLauncher(Program.AppAssembly), null);
            }
            else if (main == null)
            {
                _text.AppendLine("== (blank) ==  (" + ActivityHost.TopActivity?.GetType().Name + ", no page yet)");
            }
            else if (popup == null && shell != null && shell.FlyoutIsPresented)
            {
                RenderFlyout(shell);
            }
            else
            {
                RenderPage(popup ?? AppPage(), popup != null ? "popup over " + AppPage()?.GetType().Name : Layer(main));
                if (popup == null && shell != null)
                {
                    RenderTabs(shell);
                }
            }

            Dialogs.Render(_text);
            RenderNotifications();
            return _text.ToString();
        }

        /// <summary>
        /// Where the front page sits: in a modal, a navigation stack or a Shell route.
        /// </summary>
        private static string Layer(Page main)
        {
            var parts = new List<string>();
            if (main.Navigation.ModalStack.Count > 0)
            {
                parts.Add("modal");
            }
            Page front = main.Navigation.ModalStack.LastOrDefault() ?? main;
            if (front is Shell shell)
            {
                // Routes the Shell made up itself (D_FAULT_...) are left out.
                string route = string.Join("/", (shell.CurrentState?.Location?.OriginalString ?? "").Split('/').Where(part => !part.StartsWith("D_FAULT_")));
                if (route.Trim('/').Length > 0)
                {
                    parts.Add("shell " + route.TrimEnd('/'));
                }
            }
            int depth = Leaf(front)?.Navigation.NavigationStack.Count ?? 0;
            if (depth > 1)
            {
                parts.Add("stack " + depth);
            }
            return string.Join(", ", parts);
        }

        private void RenderPage(Page page, string layer)
        {
            if (page == null)
            {
                _text.AppendLine("== (no page) ==");
                return;
            }

            string title = string.IsNullOrWhiteSpace(page.Title) ? "" : page.Title.Trim() + "  ";
            _text.AppendLine("== " + title + "(" + page.GetType().Name + (string.IsNullOrEmpty(layer) ? "" : ", " + layer) + ") ==");

            foreach (ToolbarItem item in page.ToolbarItems)
            {
                Add(item, 0, "toolbar: " + (item.Text ?? Image(item.IconImageSource)), () => ((IMenuItemController)item).Activate(), null);
            }

            View titleView = NavigationPage.GetTitleView(page) ?? Shell.GetTitleView(page);
            if (titleView != null)
            {
                Walk(titleView, 0, null);
            }

            if (page is ContentPage contentPage)
            {
                Walk(contentPage.Content, 0, null);
            }
            else
            {
                foreach (Element child in ((IElementController)page).LogicalChildren)
                {
                    Walk(child, 0, null);
                }
            }

            if (page is PopupPage popup)
            {
                Add(popup, 0, "(background of the popup)", () => popup.SendBackgroundClick(), null);
            }
        }

        /// <summary>
        /// The Shell's tab bar (more than one section in the current item) and top tabs (more than
        /// one content in the current section).
        /// </summary>
        private void RenderTabs(Shell shell)
        {
            ShellItem item = shell.CurrentItem;
            if (item == null)
            {
                return;
            }

            var sections = ((IShellItemController)item).GetItems();
            if (sections.Count > 1 && Shell.GetTabBarIsVisible(AppPage() ?? (BindableObject)shell))
            {
                foreach (ShellSection section in sections)
                {
                    Add(section, 0, "tab: " + section.Title + (section == item.CurrentItem ? " *" : ""),
                        () => ((IShellItemController)item).ProposeSection(section, true), null);
                }
            }

            ShellSection current = item.CurrentItem;
            var contents = current != null ? ((IShellSectionController)current).GetItems() : null;
            if (contents != null && contents.Count > 1)
            {
                foreach (ShellContent content in contents)
                {
                    Add(content, 0, "top tab: " + content.Title + (content == current.CurrentItem ? " *" : ""),
                        () => current.CurrentItem = content, null);
                }
            }
        }

        /// <summary>
        /// The open Shell flyout: header, items and menu items (as the Shell groups them), footer.
        /// </summary>
        private void RenderFlyout(Shell shell)
        {
            var controller = (IShellController)shell;
            _text.AppendLine("== menu ==  (Shell flyout; back closes it)");
            if (controller.FlyoutHeader != null)
            {
                Walk(controller.FlyoutHeader, 0, null);
            }

            if (controller.FlyoutContent != null)
            {
                Walk(controller.FlyoutContent, 0, null);
            }
            else
            {
                foreach (List<Element> group in controller.GenerateFlyoutGrouping())
                {
                    if (_targets.Count > 0)
                    {
                        _text.AppendLine("  ----");
                    }
                    foreach (Element element in group)
                    {
                        string text = element is BaseShellItem shellItem ? shellItem.Title : (element as MenuItem)?.Text;
                        bool current = element == shell.CurrentItem || element == shell.CurrentItem?.CurrentItem;
                        Add(element, 0, (element is MenuItem ? "menu: " : "item: ") + text + (current ? " *" : ""), () =>
                        {
                            shell.FlyoutIsPresented = false;
                            controller.OnFlyoutItemSelected(element);
                        }, null);
                    }
                }
            }

            if (controller.FlyoutFooter != null)
            {
                Walk(controller.FlyoutFooter, 0, null);
            }
        }

        /// <summary>
        /// Notifications posted since the last screen.
        /// </summary>
        private void RenderNotifications()
        {
            var posted = ActivityHost.Notifications.ToList();
            if (posted.SequenceEqual(_notifications))
            {
                return;
            }
            _notifications = posted;
            _text.AppendLine("  notifications (open-notification N):");
            for (int i = 0; i < posted.Count; i++)
            {
                Notification notification = posted[i].Notification;
                _text.AppendLine("   (" + (i + 1) + ") " + notification.ContentTitle + " - " + notification.ContentText + "  [channel " + notification.ChannelId + "]");
            }
            if (posted.Count == 0)
            {
                _text.AppendLine("   (none)");
            }
        }

        #endregion

        #region Elements

        /// <summary>
        /// Prints a visible element and what it holds.
        /// </summary>
        private void Walk(Element element, int depth, Target parent)
        {
            if (element == null || (element is VisualElement visual && !Visible(visual)))
            {
                return;
            }

            // An input-transparent view takes no touch.
            Action gesture = element is View view && !view.InputTransparent ? Actions.Gesture(view) : null;
            switch (element)
            {
                case Label label:
                    string text = Text(label);
                    if (text.Length > 0)
                    {
                        Add(label, depth, (gesture != null ? "tap: " : "") + text + (gesture != null ? Named((View)element) : ""), gesture, parent);
                    }
                    RenderSpans(label, depth, parent);
                    return;
                case Button button:
                    string caption = button.Text != null ? Readable(button.Text) : Image(button.ImageSource);
                    Add(button, depth, "button: " + caption + (caption != button.Text ? Named(button, Button.CommandProperty) : "") + Disabled(button), Actions.Click(button), parent);
                    return;
                case ImageButton imageButton:
                    Add(imageButton, depth, "button: " + Image(imageButton.Source) + Named(imageButton, ImageButton.CommandProperty) + Disabled(imageButton), Actions.Click(imageButton), parent);
                    return;
                case SearchBar search:
                    Add(search, depth, "search (" + search.Placeholder + "): " + Shown(search.Text), () => search.OnSearchButtonPressed(), parent);
                    return;
                case Entry entry:
                    Add(entry, depth, "entry (" + entry.Placeholder + "): " + Shown(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text) + Disabled(entry), gesture, parent);
                    return;
                case Editor editor:
                    Add(editor, depth, "editor (" + editor.Placeholder + "): " + Shown(editor.Text) + Disabled(editor), gesture, parent);
                    return;
                case Switch toggle:
                    Add(toggle, depth, "switch: " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle), Actions.Toggle(toggle), parent);
                    return;
                case CheckBox check:
                    Add(check, depth, "checkbox: " + (check.IsChecked ? "[x]" : "[ ]") + Disabled(check), Actions.Toggle(check), parent);
                    return;
                case RadioButton radio:
                    Add(radio, depth, "radio: " + (radio.IsChecked ? "(o) " : "( ) ") + radio.Content + Disabled(radio), Actions.Toggle(radio), parent);
                    return;
                case Picker picker:
                    string options = string.Join(" | ", picker.Items.Take(MaxItems).Select((item, i) => i + " " + item));
                    Add(picker, depth, "picker (" + picker.Title + "): " + Shown(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null)
                        + "   [pick N: " + options + "]", gesture, parent);
                    return;
                case DatePicker date:
                    Add(date, depth, "date: " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "  (" + date.Date.ToString(date.Format, CultureInfo.CurrentCulture) + ")" + Disabled(date), gesture, parent);
                    return;
                case TimePicker time:
                    Add(time, depth, "time: " + time.Time.ToString("hh\\:mm", CultureInfo.InvariantCulture) + Disabled(time), gesture, parent);
                    return;
                case Stepper stepper:
                    Add(stepper, depth, "stepper: " + stepper.Value.ToString(CultureInfo.InvariantCulture) + "  (" + stepper.Minimum + ".." + stepper.Maximum + ")", gesture, parent);
                    return;
                case Slider slider:
                    Add(slider, depth, "slider: " + slider.Value.ToString(CultureInfo.InvariantCulture) + "  (" + slider.Minimum + ".." + slider.Maximum + ")", gesture, parent);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Line(depth, "(busy)");
                    }
                    return;
                case ItemsView items:
                    RenderItems(items, depth, parent);
                    return;
                case ListView list:
                    RenderList(list, depth, parent);
                    return;
                case TableView table:
                    RenderTable(table, depth, parent);
                    return;
                case WebView web:
                    Add(web, depth, "web: " + ((web.Source as UrlWebViewSource)?.Url ?? "(html)"), gesture, parent);
                    return;
                case Image image:
                    if (gesture != null)
                    {
                        Add(image, depth, "tap: image " + Image(image.Source), gesture, parent);
                    }
                    else if (image.GetType().Name == "ZXingBarcodeImageView")
                    {
                        Add(image, depth, "barcode: " + image.GetType().GetProperty("BarcodeValue")?.GetValue(image), null, parent);
                    }
                    return;
            }

            if (element is RefreshView refresh)
            {
                Add(refresh, depth, "refresh (pull down)" + (refresh.IsRefreshing ? " (refreshing)" : ""), () => refresh.IsRefreshing = true, parent);
            }
            if (gesture != null)
            {
                var texts = new List<string>();
                if (Texts(element, texts) && string.Join(" | ", texts).Length <= MaxText / 2)
                {
                    // A frame of a few texts only: one line.
                    Add(element, depth, "tap:" + (texts.Count > 0 ? " " : "") + string.Join(" | ", texts) + Named((View)element), gesture, parent);
                    return;
                }
                parent = Add(element, depth, "tap:" + Named((View)element), gesture, parent);
                depth++;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, depth, parent);
            }
        }

        /// <summary>
        /// Collects the texts of the visible labels inside an element; false when it holds anything
        /// else to show or touch (a field, a button, a list, a tap of its own).
        /// </summary>
        private static bool Texts(Element element, List<string> texts)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                if (child is VisualElement visual && !Visible(visual))
                {
                    continue;
                }
                if (child is View view && view.GestureRecognizers.Count > 0 && !view.InputTransparent)
                {
                    return false;
                }
                switch (child)
                {
                    case Label label:
                        if (label.FormattedText?.Spans.Any(span => span.GestureRecognizers.Count > 0) == true)
                        {
                            return false;
                        }
                        string text = Text(label);
                        if (text.Length > 0)
                        {
                            texts.Add(text);
                        }
                        break;
                    case Image image:
                        if (image.GetType().Name == "ZXingBarcodeImageView")
                        {
                            return false;
                        }
                        break;
                    case Layout _:
                    case BoxView _:
                    case Xamarin.Forms.Shapes.Shape _:
                    case ActivityIndicator _:
                        if (!Texts(child, texts))
                        {
                            return false;
                        }
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Spans of a label's formatted text that have a tap of their own.
        /// </summary>
        private void RenderSpans(Label label, int depth, Target parent)
        {
            if (label.FormattedText == null)
            {
                return;
            }
            foreach (Span span in label.FormattedText.Spans)
            {
                var tap = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (tap.Count > 0 && !string.IsNullOrEmpty(span.Text))
                {
                    Add(span, depth + 1, "tap: " + span.Text, () => tap.ForEach(t => t.SendTapped(label)), parent);
                }
            }
        }

        /// <summary>
        /// A collection: each item is its template's content with the item as binding context (made
        /// once per item and kept, as a renderer's item views), grouped under its group header when
        /// grouped; the empty view when there are none; and "more" when the end of the list asks for
        /// more items.
        /// </summary>
        private void RenderItems(ItemsView itemsView, int depth, Target parent)
        {
            // Items are told apart by reference, as a renderer holds them.
            Dictionary<object, View> views = _itemViews.GetValue(itemsView, key => new Dictionary<object, View>(ReferenceEqualityComparer.Instance));
            var used = new HashSet<View>();
            var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            bool grouped = itemsView is GroupableItemsView groupable && groupable.IsGrouped;

            if (source.Count == 0 && itemsView.EmptyView != null)
            {
                if (itemsView.EmptyView is View emptyView)
                {
                    if (emptyView.Parent == null)
                    {
                        itemsView.AddLogicalChild(emptyView);
                    }
                    Walk(emptyView, depth, parent);
                }
                else
                {
                    Add(null, depth, itemsView.EmptyView.ToString(), null, parent);
                }
            }

            int count = 0;
            foreach (object entry in source)
            {
                if (grouped)
                {
                    View header = ItemView(itemsView, entry, ((GroupableItemsView)itemsView).GroupHeaderTemplate, views, used);
                    if (header != null)
                    {
                        Walk(header, depth, parent);
                    }
                    foreach (object item in entry as IEnumerable ?? new object[0])
                    {
                        RenderItem(itemsView, item, depth + 1, parent, views, used);
                        count++;
                    }
                }
                else
                {
                    RenderItem(itemsView, entry, depth, parent, views, used);
                    count++;
                }
                if (count >= MaxItems)
                {
                    Line(depth, "... " + (source.Count - source.IndexOf(entry) - 1) + " more not shown");
                    break;
                }
            }

            foreach (KeyValuePair<object, View> pair in views.Where(p => !used.Contains(p.Value)).ToList())
            {
                views.Remove(pair.Key);
                itemsView.RemoveLogicalChild(pair.Value);
            }

            if (itemsView.RemainingItemsThreshold >= 0 && source.Count > 0)
            {
                Add(itemsView, depth, "more (scroll to the end)", itemsView.SendRemainingItemsThresholdReached, parent);
            }
        }

        /// <summary>
        /// One item: a selectable item is numbered itself (a tap selects it); the lines of an item
        /// that is not start with a dash.
        /// </summary>
        private void RenderItem(ItemsView itemsView, object item, int depth, Target parent, Dictionary<object, View> views, HashSet<View> used)
        {
            var selectable = itemsView as SelectableItemsView;
            if (selectable != null && selectable.SelectionMode != SelectionMode.None)
            {
                bool selected = selectable.SelectionMode == SelectionMode.Single ? Equals(selectable.SelectedItem, item) : selectable.SelectedItems.Contains(item);
                parent = Add(item, depth, "item" + (selected ? " (selected)" : "") + ":", () => Actions.Select(selectable, item), parent);
                depth++;
            }
            else
            {
                _bullet = true;
            }

            View view = ItemView(itemsView, item, itemsView.ItemTemplate, views, used);
            if (view != null)
            {
                Walk(view, depth, parent);
            }
            else
            {
                Add(item, depth, item?.ToString() ?? "", null, parent);
            }
            _bullet = false;
        }

        /// <summary>
        /// The content a template makes for an item, with the item as binding context and the
        /// collection as logical parent.
        /// </summary>
        private static View ItemView(ItemsView itemsView, object item, DataTemplate template, Dictionary<object, View> views, HashSet<View> used)
        {
            if (template == null || item == null)
            {
                return null;
            }
            if (!views.TryGetValue(item, out View view))
            {
                DataTemplate chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : template;
                object content = chosen?.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                if (view == null)
                {
                    return null;
                }
                view.BindingContext = item;
                itemsView.AddLogicalChild(view);
                views[item] = view;
            }
            used.Add(view);
            return view;
        }

        /// <summary>
        /// A list view: its cells as the list makes them, each row tappable.
        /// </summary>
        private void RenderList(ListView list, int depth, Target parent)
        {
            if (list.IsPullToRefreshEnabled)
            {
                Add(list, depth, "refresh (pull down)" + (list.IsRefreshing ? " (refreshing)" : ""), list.BeginRefresh, parent);
            }

            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            int count = Math.Min(cells.Count, MaxItems);
            for (int i = 0; i < count; i++)
            {
                if (list.IsGroupingEnabled)
                {
                    var group = cells.GetGroup(i);
                    RenderCell(group.HeaderContent, depth, parent);
                    for (int row = 0; row < group.Count; row++)
                    {
                        int groupIndex = i, rowIndex = row;
                        Cell cell = group[row];
                        RenderRow(cell, depth + 1, () => list.NotifyRowTapped(groupIndex, rowIndex, cell), parent);
                    }
                }
                else
                {
                    int index = i;
                    Cell cell = cells[i];
                    RenderRow(cell, depth, () => list.NotifyRowTapped(index, cell), parent);
                }
            }
        }

        /// <summary>
        /// A table view: section titles and cells, each row tappable.
        /// </summary>
        private void RenderTable(TableView table, int depth, Target parent)
        {
            ITableModel model = ((ITableViewController)table).Model;
            for (int section = 0; section < model.GetSectionCount(); section++)
            {
                string title = model.GetSectionTitle(section);
                if (!string.IsNullOrEmpty(title))
                {
                    Line(depth, "-- " + title + " --");
                }
                for (int row = 0; row < model.GetRowCount(section); row++)
                {
                    int sectionIndex = section, rowIndex = row;
                    Cell cell = model.GetCell(section, row);
                    RenderRow(cell, depth, () => model.RowSelected(sectionIndex, rowIndex), parent);
                }
            }
        }

        /// <summary>
        /// A tappable row: on one line when it shows texts only.
        /// </summary>
        private void RenderRow(Cell cell, int depth, Action tap, Target parent)
        {
            var texts = new List<string>();
            if (cell is TextCell textCell)
            {
                texts.Add(textCell.Text);
                texts.Add(textCell.Detail);
            }
            else if (cell is ViewCell labelCell && labelCell.View is Label label && label.GestureRecognizers.Count == 0)
            {
                texts.Add(Text(label));
            }
            else if (!(cell is ViewCell viewCell && viewCell.View is Layout && Texts(viewCell.View, texts)))
            {
                RenderCell(cell, depth + 1, Add(cell, depth, "row:", tap, parent));
                return;
            }
            Add(cell, depth, "row: " + string.Join(" | ", texts.Where(text => !string.IsNullOrEmpty(text))), tap, parent);
        }

        private void RenderCell(Cell cell, int depth, Target parent)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    Walk(viewCell.View, depth, parent);
                    break;
                case SwitchCell switchCell:
                    Add(switchCell, depth, "switch: " + switchCell.Text + ": " + (switchCell.On ? "on" : "off"), () => switchCell.On = !switchCell.On, parent);
                    break;
                case EntryCell entryCell:
                    Add(entryCell, depth, "entry (" + entryCell.Label + " " + entryCell.Placeholder + "): " + Shown(entryCell.Text), null, parent);
                    break;
                case TextCell textCell:
                    Add(textCell, depth, textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " / " + textCell.Detail), null, parent);
                    break;
            }
        }

        #endregion

        #region Lines

        /// <summary>
        /// Numbers an element and prints its line.
        /// </summary>
        private Target Add(object element, int depth, string text, Action tap, Target parent)
        {
            var target = new Target { Element = element, Tap = tap, Parent = parent };
            _targets.Add(target);
            string entry = "[" + _targets.Count + "] " + text;

            // Short texts, buttons and taps in a row (a calendar's days) share a line, up to a week.
            string shown = text.StartsWith("button: ") ? text.Substring(8) : text.StartsWith("tap: ") ? text.Substring(5) : text;
            bool small = shown.Length <= ShortText && (element is Label || element is Button || tap != null);
            if (small && _inline > 0 && _inline < 7 && depth == _inlineDepth && element.GetType() == _inlineType)
            {
                _text.Length -= Environment.NewLine.Length;
                _text.AppendLine("   " + entry);
                _inline++;
                return target;
            }

            Line(depth, entry);
            _inline = small ? 1 : 0;
            _inlineDepth = depth;
            _inlineType = element?.GetType();
            return target;
        }

        private void Line(int depth, string text)
        {
            _inline = 0;
            string indent = new string(' ', 2 + 2 * depth);
            if (_bullet)
            {
                indent = indent.Substring(2) + "- ";
                _bullet = false;
            }
            _text.AppendLine(indent + text);
        }

        private static string Text(Label label)
        {
            string text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            text = string.Join(" / ", Readable(text ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
            return text.Length > MaxText ? text.Substring(0, MaxText) + "..." : text;
        }

        /// <summary>
        /// The text with each icon-font glyph (a private-use character) written as its code, e.g.
        /// "icon F035C": there is no font to draw it here.
        /// </summary>
        private static string Readable(string text)
        {
            var readable = new StringBuilder();
            for (int i = 0; i < text.Length; i += char.IsSurrogatePair(text, i) ? 2 : 1)
            {
                int code = char.ConvertToUtf32(text, i);
                bool icon = (code >= 0xE000 && code <= 0xF8FF) || code >= 0xF0000;
                readable.Append(icon ? "icon " + code.ToString("X") : char.ConvertFromUtf32(code));
            }
            return readable.ToString();
        }

        /// <summary>
        /// The name of the command bound to a tap (or to <paramref name="property"/>), e.g.
        /// " (CommandShowFlyout)", so an icon or a frame says what it does; empty when none is bound.
        /// </summary>
        private static string Named(View view, BindableProperty property = null)
        {
            BindableObject bound = property != null ? view : view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            object context = bound == null ? null : GetContext?.Invoke(bound, new object[] { property ?? TapGestureRecognizer.CommandProperty });
            string path = (context?.GetType().GetField("Binding")?.GetValue(context) as Binding)?.Path;
            return string.IsNullOrEmpty(path) ? "" : " (" + path.Split('.').Last() + ")";
        }

        /// <summary>
        /// False for an element that can't be seen: hidden, fully transparent, or moved off the
        /// screen (a panel waiting to slide in).
        /// </summary>
        private static bool Visible(VisualElement element)
        {
            Size screen = Xamarin.Forms.Device.Info.ScaledScreenSize;
            return element.IsVisible && element.Opacity > 0
                && Math.Abs(element.TranslationX) < screen.Width && Math.Abs(element.TranslationY) < screen.Height;
        }

        private static string Shown(string text)
        {
            return string.IsNullOrEmpty(text) ? "_" : text.Replace("\n", " / ");
        }

        private static string Disabled(VisualElement element)
        {
            return element.IsEnabled ? "" : " (disabled)";
        }

        private static string Image(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return "icon";
                default:
                    return "image";
            }
        }

        #endregion
    }
}
