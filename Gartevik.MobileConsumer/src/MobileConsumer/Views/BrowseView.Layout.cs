/*
 * Builds the browse page's whole visual tree in code. It first registers the page resources (a
 * count converter and three lazily loaded item templates), then fills a three-row grid: a header
 * with title and search entry, the category and search area with its results, and a favorites
 * strip. Controls bind to view-model properties by name. Data triggers fed through the converter
 * show the second category row and the favorites strip only when the converter's result matches
 * "True".
 */
using System;
using Gartevik.Controls;
using Gartevik.Controls.Converters;
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class BrowseView : ContentPageBase
    {
        #region - Fields -

        #endregion

        #region - Properties -

        #endregion

        #region - Constructors -

        #endregion

        #region - Methods -

        /// <summary>
        /// Resources are registered before any control is built, because the templates and
        /// GetStaticResource read them during construction.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("browseView", this);
            if (StyleId == null)
            {
                StyleId = "browseView";
            }

            // Page resources
            var countToBoolConverter = new CountToBoolConverter();
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("CountToBoolConverter", countToBoolConverter);

            var categoryTemplate = new DataTemplate();
            var categoryTemplateLoader = new CategoryTemplateLoader
            {
                parentValues = new object[] { categoryTemplate, resources, this },
                root = this
            };
            ((IDataTemplate)categoryTemplate).LoadTemplate = categoryTemplateLoader.LoadDataTemplate;
            resources.Add("CategoryTemplate", categoryTemplate);

            var outletTemplate = new DataTemplate();
            var outletTemplateLoader = new OutletTemplateLoader
            {
                parentValues = new object[] { outletTemplate, resources, this },
                root = this
            };
            ((IDataTemplate)outletTemplate).LoadTemplate = outletTemplateLoader.LoadDataTemplate;
            resources.Add("OutletTemplate", outletTemplate);

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Header with title and search entry
            var headerStack = new StackLayout();

            var titleLabel = new Label
            {
                Style = GetStaticResource<Style>("PageTitleLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                Text = Translate("PAGE_Browse")
            };
            headerStack.Children.Add(titleLabel);

            var searchEntry = new CustomEntry();
            searchEntry.SetBinding(Entry.TextProperty, "SearchText", BindingMode.TwoWay);
            searchEntry.Placeholder = Translate("PHL_Search");
            searchEntry.VerticalOptions = LayoutOptions.Center;
            searchEntry.SetBinding(Entry.ReturnCommandProperty, "CommandApplySearch");
            searchEntry.ReturnType = ReturnType.Search;
            searchEntry.Margin = GetStaticResource<Thickness>("PaddingHorizontalMargins");
            headerStack.Children.Add(searchEntry);

            rootGrid.Children.Add(headerStack);

            // Search area
            var searchGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(searchGrid, 1);

            var searchStack = new StackLayout();

            var categoriesStack = new StackLayout { Spacing = 0 };

            var level1ScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Padding = new Thickness(0, 0, 0, 5)
            };
            var level1Stack = new StackLayout { Spacing = 0 };
            level1Stack.SetBinding(BindableLayout.ItemsSourceProperty, "Categories_Level1");
            BindableLayout.SetItemTemplate(level1Stack, categoryTemplate);
            level1Stack.Orientation = StackOrientation.Horizontal;
            level1ScrollView.Content = level1Stack;
            categoriesStack.Children.Add(level1ScrollView);

            var level2ScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Padding = new Thickness(0, 0, 0, 5),
                IsVisible = false
            };
            var level2Trigger = new DataTrigger(typeof(ScrollView))
            {
                Binding = new Binding("Categories_Level2", converter: countToBoolConverter),
                Value = "True"
            };
            level2Trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            level2ScrollView.Triggers.Add(level2Trigger);
            var level2Stack = new StackLayout { Spacing = 0 };
            level2Stack.SetBinding(BindableLayout.ItemsSourceProperty, "Categories_Level2");
            BindableLayout.SetItemTemplate(level2Stack, categoryTemplate);
            level2Stack.HorizontalOptions = LayoutOptions.Center;
            level2Stack.Orientation = StackOrientation.Horizontal;
            level2ScrollView.Content = level2Stack;
            categoriesStack.Children.Add(level2ScrollView);

            searchStack.Children.Add(categoriesStack);

            // Advanced search switch
            var advancedSwitchStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = GetStaticResource<Thickness>("PaddingHorizontalMargins")
            };
            var advancedLabel = new Label
            {
                Text = "Advanced search",
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            advancedSwitchStack.Children.Add(advancedLabel);
            var advancedSwitch = new CustomSwitch();
            advancedSwitch.SetBinding(Switch.IsToggledProperty, "IsAdvancedSearch");
            advancedSwitchStack.Children.Add(advancedSwitch);
            searchStack.Children.Add(advancedSwitchStack);

            // Advanced search date and time
            var advancedGrid = new Grid
            {
                Margin = GetStaticResource<Thickness>("PaddingHorizontalMargins"),
                IsVisible = false
            };
            var advancedTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsAdvancedSearch"),
                Value = "True"
            };
            advancedTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            advancedGrid.Triggers.Add(advancedTrigger);

            var dateTimeGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 20
            };
            Grid.SetColumn(dateTimeGrid, 0);

            var dateGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 0
            };
            var dateCheckBox = new CheckBox();
            dateCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsDateSelected", BindingMode.TwoWay);
            dateCheckBox.VerticalOptions = LayoutOptions.Center;
            dateGrid.Children.Add(dateCheckBox);

            var dateFrame = new Frame();
            Grid.SetColumn(dateFrame, 1);
            dateFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");
            dateFrame.CornerRadius = 5f;
            dateFrame.VerticalOptions = LayoutOptions.Center;
            dateFrame.Padding = new Thickness(5, 0);
            var dateContentGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var dateIconLabel = new Label
            {
                Style = GetStaticResource<Style>("FontIconLabel"),
                VerticalOptions = LayoutOptions.Center,
                Text = "\uDB80\uDCED"
            };
            Grid.SetColumn(dateIconLabel, 0);
            dateContentGrid.Children.Add(dateIconLabel);
            var datePicker = new CustomDatePicker();
            Grid.SetColumn(datePicker, 1);
            datePicker.SetBinding(DatePicker.DateProperty, "SelectedDate", BindingMode.TwoWay);
            datePicker.SetBinding(VisualElement.IsEnabledProperty, "IsDateSelected");
            dateContentGrid.Children.Add(datePicker);
            dateFrame.Content = dateContentGrid;
            dateGrid.Children.Add(dateFrame);
            dateTimeGrid.Children.Add(dateGrid);

            var timeGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 0
            };
            Grid.SetColumn(timeGrid, 1);
            var timeCheckBox = new CheckBox();
            Grid.SetColumn(timeCheckBox, 0);
            timeCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsTimeSelected", BindingMode.TwoWay);
            timeCheckBox.VerticalOptions = LayoutOptions.Center;
            timeGrid.Children.Add(timeCheckBox);

            var timeFrame = new Frame();
            Grid.SetColumn(timeFrame, 1);
            timeFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");
            timeFrame.CornerRadius = 5f;
            timeFrame.VerticalOptions = LayoutOptions.Center;
            timeFrame.Margin = GetStaticResource<Thickness>("PaddingHorizontalMargins");
            timeFrame.Padding = new Thickness(5, 0);
            var timeContentGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var timeIconLabel = new Label
            {
                Style = GetStaticResource<Style>("FontIconLabel"),
                VerticalOptions = LayoutOptions.Center,
                Text = "\uDB80\uDD50"
            };
            Grid.SetColumn(timeIconLabel, 0);
            timeContentGrid.Children.Add(timeIconLabel);
            var timePicker = new CustomTimePicker();
            Grid.SetColumn(timePicker, 1);
            timePicker.SetBinding(TimePicker.TimeProperty, "SelectedTime", BindingMode.TwoWay);
            timePicker.SetBinding(VisualElement.IsEnabledProperty, "IsTimeSelected");
            timeContentGrid.Children.Add(timePicker);
            timeFrame.Content = timeContentGrid;
            timeGrid.Children.Add(timeFrame);
            dateTimeGrid.Children.Add(timeGrid);

            advancedGrid.Children.Add(dateTimeGrid);
            searchStack.Children.Add(advancedGrid);

            var searchButton = new Button { Text = "Search" };
            searchButton.SetBinding(Button.CommandProperty, "CommandSearch");
            searchStack.Children.Add(searchButton);

            searchGrid.Children.Add(searchStack);

            // Booking items
            var bookingItemsView = new CollectionView();
            Grid.SetRow(bookingItemsView, 1);
            bookingItemsView.SetBinding(ItemsView.ItemsSourceProperty, "BookingItems");
            bookingItemsView.SelectionMode = SelectionMode.None;
            bookingItemsView.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                Span = 3,
                VerticalItemSpacing = 0,
                HorizontalItemSpacing = 0
            };
            var bookingItemTemplate = new DataTemplate();
            var bookingItemTemplateLoader = new BookingItemTemplateLoader
            {
                parentValues = new object[] { bookingItemTemplate, bookingItemsView, searchGrid, rootGrid, this },
                root = this
            };
            ((IDataTemplate)bookingItemTemplate).LoadTemplate = bookingItemTemplateLoader.LoadDataTemplate;
            bookingItemsView.ItemTemplate = bookingItemTemplate;
            searchGrid.Children.Add(bookingItemsView);

            var searchActivityIndicator = new ActivityIndicator();
            searchActivityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoadingSearch");
            searchActivityIndicator.IsRunning = true;
            searchActivityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "Accent");
            searchActivityIndicator.HeightRequest = 50;
            searchActivityIndicator.VerticalOptions = LayoutOptions.Center;
            Grid.SetRowSpan(searchActivityIndicator, 2);
            searchGrid.Children.Add(searchActivityIndicator);

            rootGrid.Children.Add(searchGrid);

            // Favorites
            var favoritesStack = new StackLayout { IsVisible = false };
            Grid.SetRow(favoritesStack, 2);
            var favoritesTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("Outlets_Favorites", converter: countToBoolConverter),
                Value = "True"
            };
            favoritesTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            favoritesStack.Triggers.Add(favoritesTrigger);

            var favoritesHeaderGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            var favoritesTitleGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            var favoritesIconLabel = new Label();
            Grid.SetColumn(favoritesIconLabel, 0);
            favoritesIconLabel.Style = GetStaticResource<Style>("FontIconLabel");
            favoritesIconLabel.Text = "\uDB81\uDCCE";
            favoritesIconLabel.VerticalOptions = LayoutOptions.Center;
            favoritesTitleGrid.Children.Add(favoritesIconLabel);

            var favoritesTitleLabel = new Label();
            Grid.SetColumn(favoritesTitleLabel, 1);
            favoritesTitleLabel.Style = GetStaticResource<Style>("SubTitleLabelStyle");
            favoritesTitleLabel.Text = Translate("LBL_YourFavorites");
            favoritesTitleLabel.VerticalOptions = LayoutOptions.Center;
            favoritesTitleGrid.Children.Add(favoritesTitleLabel);
            favoritesHeaderGrid.Children.Add(favoritesTitleGrid);

            var viewAllLabel = new Label { Text = Translate("BTN_ViewAll") };
            Grid.SetColumn(viewAllLabel, 1);
            viewAllLabel.VerticalOptions = LayoutOptions.Center;
            viewAllLabel.Style = GetStaticResource<Style>("LinkLabelStyle");
            viewAllLabel.SetDynamicResource(Label.FontSizeProperty, "MidMediumSize");
            viewAllLabel.Padding = GetStaticResource<Thickness>("PaddingHorizontalMargins");
            var viewAllTap = new TapGestureRecognizer();
            viewAllTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandViewAllPartners");
            viewAllLabel.GestureRecognizers.Add(viewAllTap);
            favoritesHeaderGrid.Children.Add(viewAllLabel);
            favoritesStack.Children.Add(favoritesHeaderGrid);

            var favoritesGrid = new Grid { HeightRequest = 80 };
            var favoritesView = new CollectionView { HeightRequest = 80 };
            favoritesView.SetBinding(ItemsView.ItemsSourceProperty, "Outlets_Favorites");
            favoritesView.ItemTemplate = outletTemplate;
            favoritesView.SelectionMode = SelectionMode.None;
            favoritesView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 5 };
            favoritesGrid.Children.Add(favoritesView);

            var favoritesActivityIndicator = new ActivityIndicator();
            favoritesActivityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoadingFavorites");
            favoritesActivityIndicator.IsRunning = true;
            favoritesActivityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "Accent");
            favoritesActivityIndicator.HeightRequest = 50;
            favoritesActivityIndicator.VerticalOptions = LayoutOptions.Center;
            favoritesGrid.Children.Add(favoritesActivityIndicator);
            favoritesStack.Children.Add(favoritesGrid);

            rootGrid.Children.Add(favoritesStack);

            Content = rootGrid;
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private T GetStaticResource<T>(string key)
        {
            // The page dictionary is checked first, then the application's. A key found in neither
            // yields default(T), so a Style is null and a Thickness is zero on every side.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                // The cast throws if the stored value is not a T.
                return (T)value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }
            return default(T);
        }

        /// <summary>
        /// Loads one category chip for the CategoryTemplate resource.
        /// </summary>
        private sealed class CategoryTemplateLoader
        {
            internal object[] parentValues;
            internal BrowseView root;

            /// <summary>
            /// Each call asks the page for a template and creates new content from it.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateCategoryItemTemplate().CreateContent();
        }

        /// <summary>
        /// Loads one outlet tile for the OutletTemplate resource.
        /// </summary>
        private sealed class OutletTemplateLoader
        {
            internal object[] parentValues;
            internal BrowseView root;

            internal object LoadDataTemplate() => root.CreateOutletTemplate().CreateContent();
        }

        /// <summary>
        /// Loads one booking item tile of the search results.
        /// </summary>
        private sealed class BookingItemTemplateLoader
        {
            internal object[] parentValues;
            internal BrowseView root;

            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }
        #endregion
    }
}
