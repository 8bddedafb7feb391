/*
 * Builds the transaction-history page in code rather than XAML: a header with title and balance, a
 * filter panel, a scrolling transaction list and a totals bar, all bound by name to the auto-wired
 * view model. The filter panel sits in the same grid row as the top of the list and overlays it.
 * The list's fixed 150-unit header keeps the first items from starting underneath that panel.
 * Helper methods build the repeated date-range buttons and summary labels. Resource lookups and
 * translations are resolved once, while the tree is built.
 */
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Controls;
using Gartevik.Controls.Converters;
using Gartevik.Core.Enumerations;
using Gartevik.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class QueryAccountingTransactionView : Core.Base.ContentPageBase
    {
        private QueryAccountingTransactionView queryAccountingTransactionView;
        private CollectionView collectionView;
        private Grid gridFilter;

        private void InitializeComponent()
        {
            var decimalToCurrencyConverter = new DecimalToCurrencyConverter();
            Resources = new ResourceDictionary
            {
                { "EventsDateTimeOffsetConverter", new EventsDateTimeOffsetConverter() },
                { "CountToBoolConverter", new CountToBoolConverter() },
                { "DecimalToCurrencyConverter", decimalToCurrencyConverter }
            };

            queryAccountingTransactionView = this;
            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Transaction list
            collectionView = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                Header = new Grid { HeightRequest = 150 },
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 0 },
                ItemTemplate = new DataTemplate(LoadDataTemplate)
            };
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, "AccountingTransactions");
            collectionView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "CommandLoadData");
            collectionView.SetBinding(ItemsView.RemainingItemsThresholdProperty, "RemainingItemsThreshold");
            collectionView.Scrolled += collectionView_Scrolled;

            var listGrid = new Grid { Padding = new Thickness(0) };
            Grid.SetRow(listGrid, 1);
            Grid.SetRowSpan(listGrid, 2);
            listGrid.Children.Add(collectionView);
            rootGrid.Children.Add(listGrid);

            // Filter
            gridFilter = new Grid { Padding = (Thickness)FindStaticResource("PaddingAllMargins") };
            Grid.SetRow(gridFilter, 1);
            gridFilter.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");

            var filterStack = new StackLayout();

            var dateRangeGrid = new Grid();
            dateRangeGrid.Children.Add(CreateDateRangeFrame(AccountingDateRange.ThisMonth, 0, "LBL_CurrentMonth"));
            dateRangeGrid.Children.Add(CreateDateRangeFrame(AccountingDateRange.LastMonth, 1, "LBL_LastMonth"));
            dateRangeGrid.Children.Add(CreateDateRangeFrame(AccountingDateRange.Custom, 2, "LBL_Custom"));
            filterStack.Children.Add(dateRangeGrid);

            var customRangeGrid = new Grid
            {
                IsVisible = false,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var customRangeTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("SelectedDateRange"),
                Value = AccountingDateRange.Custom
            };
            customRangeTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            customRangeGrid.Triggers.Add(customRangeTrigger);

            var datePickerFrom = new CustomDatePicker();
            datePickerFrom.SetBinding(DatePicker.DateProperty, "DateFrom", BindingMode.TwoWay);
            customRangeGrid.Children.Add(datePickerFrom, 0, 0);

            var datePickerTo = new CustomDatePicker();
            datePickerTo.SetBinding(DatePicker.DateProperty, "DateTo", BindingMode.TwoWay);
            customRangeGrid.Children.Add(datePickerTo, 1, 0);
            filterStack.Children.Add(customRangeGrid);

            var searchEntry = new CustomEntry
            {
                Placeholder = Translate("PHL_Search"),
                VerticalOptions = LayoutOptions.Center,
                ReturnType = ReturnType.Search
            };
            searchEntry.SetBinding(Entry.TextProperty, "SearchText", BindingMode.TwoWay);
            searchEntry.SetBinding(Entry.ReturnCommandProperty, "CommandApplySearch");
            filterStack.Children.Add(searchEntry);

            gridFilter.Children.Add(filterStack);
            rootGrid.Children.Add(gridFilter);

            // Header with title and balance
            var headerGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");

            var titleLabel = new Label
            {
                Style = (Style)FindStaticResource("PageTitleLabelStyle"),
                Text = Translate("PAGE_TransactionHistory"),
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
            headerGrid.Children.Add(titleLabel);

            var balanceGrid = new Grid
            {
                Padding = (Thickness)FindStaticResource("PaddingAllMargins"),
                RowSpacing = 0
            };
            Grid.SetRow(balanceGrid, 1);
            Grid.SetRowSpan(balanceGrid, 2);
            balanceGrid.Children.Add(CreateSummaryCaption(Translate("LBL_AccountBalance"), 0));
            balanceGrid.Children.Add(CreateSummaryValue("Balance", 0, decimalToCurrencyConverter));
            headerGrid.Children.Add(balanceGrid);
            rootGrid.Children.Add(headerGrid);

            // Totals
            var totalsGrid = new Grid
            {
                Padding = (Thickness)FindStaticResource("PaddingAllMargins"),
                RowSpacing = 0
            };
            Grid.SetRow(totalsGrid, 3);
            totalsGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");
            totalsGrid.Children.Add(CreateSummaryCaption("Total Debit", 0));
            totalsGrid.Children.Add(CreateSummaryCaption("Total Credit", 1));
            totalsGrid.Children.Add(CreateSummaryCaption("Net", 2));
            totalsGrid.Children.Add(CreateSummaryValue("TotalDebit", 0, decimalToCurrencyConverter));
            totalsGrid.Children.Add(CreateSummaryValue("TotalCredit", 1, decimalToCurrencyConverter));
            totalsGrid.Children.Add(CreateSummaryValue("NetPeriod", 2, decimalToCurrencyConverter));
            rootGrid.Children.Add(totalsGrid);

            Content = rootGrid;
        }

        private Frame CreateDateRangeFrame(AccountingDateRange dateRange, int column, string textKey)
        {
            var frame = new Frame();
            Grid.SetColumn(frame, column);

            // The tap passes this frame's range to the view model's command, so all three frames
            // can share one command.
            var tapGesture = new TapGestureRecognizer { CommandParameter = dateRange };
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "CommandAccountingDateRangeTapped");
            frame.GestureRecognizers.Add(tapGesture);

            // The frame is highlighted only while the view model's SelectedDateRange equals this
            // frame's range, so exactly one button looks selected at a time.
            var frameTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("SelectedDateRange"),
                Value = dateRange
            };
            frameTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = new Xamarin.Forms.Internals.DynamicResource("Accent")
            });
            frame.Triggers.Add(frameTrigger);

            var label = new Label
            {
                Text = Translate(textKey),
                HorizontalOptions = LayoutOptions.Center
            };
            // This label trigger uses the same condition as the frame trigger, so the text turns
            // inverted and bold together with the highlighted background.
            var labelTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("SelectedDateRange"),
                Value = dateRange
            };
            labelTrigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = new Xamarin.Forms.Internals.DynamicResource("LabelColorInverted")
            });
            labelTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            label.Triggers.Add(labelTrigger);

            frame.Content = label;
            return frame;
        }

        private static Label CreateSummaryCaption(string text, int row)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = text
            };
            label.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
            Grid.SetRow(label, row);
            return label;
        }

        /// <summary>
        /// Pairs with CreateSummaryCaption. Given the same row, the value sits in column 1,
        /// right-aligned beside its caption in column 0.
        /// </summary>
        private static Label CreateSummaryValue(string path, int row, IValueConverter converter)
        {
            var label = new Label { HorizontalOptions = LayoutOptions.End };
            label.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            // The shared converter turns the bound decimal into currency text.
            label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
            return label;
        }

        private object FindStaticResource(string key)
        {
            // The page dictionary holds only the three converters, so style and padding keys fall
            // through to the application-wide resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with no service provider and its result is cast to string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
