/*
 * Builds the outlet page's visual tree in code and requests automatic view model wiring. A
 * four-row grid stacks a header image with a gradient fade, a scrolling details card that overlaps
 * it, a horizontal services list and a back button. Most labels and buttons bind to the view
 * model's Outlet properties or its command properties. Booking item cards are built on demand by a
 * nested loader that calls back into the page.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using Gartevik.Controls;
using Gartevik.Controls.Converters;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views {
    public partial class TenantOutletView : global::Gartevik.Core.Base.ContentPageBase {

        private TenantOutletView tenantOutletView;

        private void InitializeComponent() {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("tenantOutletView", this);
            if (StyleId == null) {
                StyleId = "tenantOutletView";
            }
            tenantOutletView = this;

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("DecimalToCurrencyConverter", new DecimalToCurrencyConverter());
            resources.Add("NullToBoolConverter", new NullToBoolConverter());
            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            var contentGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = 250 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Header: cover image with a gradient overlay
            var headerGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(headerGrid, 0);
            Grid.SetRowSpan(headerGrid, 2);

            var imageGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var outletImage = new CustomImage();
            Grid.SetRow(outletImage, 0);
            Grid.SetRowSpan(outletImage, 2);
            outletImage.SetBinding(CachedImage.SourceProperty, "Outlet.IconUrl");
            outletImage.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);
            imageGrid.Children.Add(outletImage);

            var gradientGrid = new Grid { BackgroundColor = Color.Transparent };
            Grid.SetRow(gradientGrid, 0);
            Grid.SetRowSpan(gradientGrid, 2);
            var backgroundGradient = new LinearGradientBrush { EndPoint = new Point(0, 1) };
            var topGradientStop = new GradientStop();
            topGradientStop.SetDynamicResource(GradientStop.ColorProperty, "PageBackgroundColor");
            topGradientStop.Offset = 0f;
            backgroundGradient.GradientStops.Add(topGradientStop);
            backgroundGradient.GradientStops.Add(new GradientStop { Color = Color.Transparent, Offset = 0.4f });
            gradientGrid.Background = backgroundGradient;
            imageGrid.Children.Add(gradientGrid);

            headerGrid.Children.Add(imageGrid);
            contentGrid.Children.Add(headerGrid);

            // Scrollable outlet details
            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 0);
            Grid.SetRowSpan(scrollView, 3);

            var scrollGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = 250 },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var detailsCard = new CustomPancakeView();
            Grid.SetRow(detailsCard, 1);
            detailsCard.SetValue(global::Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty, new CornerRadius(20, 20, 0, 0));

            var detailsLayout = new StackLayout { Spacing = 20 };
            detailsLayout.Padding = (Thickness)GetStaticResource("PaddingAllMargins");

            var titleLayout = new StackLayout { Spacing = 0 };

            var titleGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var outletName = new Label {
                Style = (Style)GetStaticResource("PageTitleLabelStyle"),
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center
            };
            outletName.SetBinding(Label.TextProperty, "Outlet.Name");
            titleGrid.Children.Add(outletName);

            var ratingLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(ratingLayout, 1);

            var vipLabel = new Label {
                Style = (Style)GetStaticResource("FontIconLabel"),
                Text = "\uDB81\uDCCE",
                VerticalOptions = LayoutOptions.Center
            };
            ratingLayout.Children.Add(vipLabel);

            var outletRating = new Label();
            outletRating.SetBinding(Label.TextProperty, "Outlet.DisplayRating");
            outletRating.VerticalOptions = LayoutOptions.Center;
            ratingLayout.Children.Add(outletRating);

            titleGrid.Children.Add(ratingLayout);
            titleLayout.Children.Add(titleGrid);

            var outletAddress = new Label();
            outletAddress.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
            outletAddress.Margin = new Thickness(0);
            outletAddress.SetBinding(Label.TextProperty, "Outlet.Address");
            outletAddress.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Outlet.Address", converter: (IValueConverter)GetStaticResource("StringNullOrEmptyBoolConverter")));
            titleLayout.Children.Add(outletAddress);

            // Favourite toggle
            var favoriteLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Start
            };

            var favoriteButton = new Button {
                Style = (Style)GetStaticResource("ButtonFontTansparent"),
                Text = "\uDB80\uDED5"
            };
            favoriteButton.SetDynamicResource(Button.TextColorProperty, "LabelColor");
            favoriteButton.SetBinding(Button.CommandProperty, "CommandAddRemoveFavorites");
            var favoriteButtonTrigger = new DataTrigger(typeof(Button)) {
                Binding = new Binding("Outlet.IsFavorite"),
                Value = "True"
            };
            favoriteButtonTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uDB80\uDED1" });
            favoriteButtonTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("Accent") });
            favoriteButton.Triggers.Add(favoriteButtonTrigger);
            favoriteLayout.Children.Add(favoriteButton);

            var favoriteLabel = new Label { Text = Translate("LBL_AddToFavorites") };
            favoriteLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
            favoriteLabel.FontAttributes = FontAttributes.Bold;
            favoriteLabel.VerticalOptions = LayoutOptions.Center;
            var favoriteLabelTrigger = new DataTrigger(typeof(Label)) {
                Binding = new Binding("Outlet.IsFavorite"),
                Value = "True"
            };
            favoriteLabelTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate("LBL_RemoveFromFavorites") });
            favoriteLabel.Triggers.Add(favoriteLabelTrigger);
            favoriteLayout.Children.Add(favoriteLabel);

            titleLayout.Children.Add(favoriteLayout);
            detailsLayout.Children.Add(titleLayout);

            // Contact buttons: phone, e-mail, map
            var contactBorder = new Frame { HorizontalOptions = LayoutOptions.Center };
            contactBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");
            contactBorder.Padding = new Thickness(1);
            contactBorder.CornerRadius = 20f;

            var contactFrame = new Frame { Padding = new Thickness(0) };
            contactFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");

            var contactButtons = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            contactButtons.Children.Add(CreateContactButton("\uDB80\uDFF2", "CommandPhone"));
            contactButtons.Children.Add(CreateContactDivider());
            contactButtons.Children.Add(CreateContactButton("\uDB80\uDDEE", "CommandEmail"));
            contactButtons.Children.Add(CreateContactDivider());
            contactButtons.Children.Add(CreateContactButton("\uDB80\uDF4E", "CommandMap"));

            contactFrame.Content = contactButtons;
            contactBorder.Content = contactFrame;
            detailsLayout.Children.Add(contactBorder);

            var bioLabel = new Label();
            bioLabel.SetBinding(Label.TextProperty, "Outlet.Bio_EN");
            detailsLayout.Children.Add(bioLabel);

            detailsCard.Content = detailsLayout;
            scrollGrid.Children.Add(detailsCard);
            scrollView.Content = scrollGrid;
            contentGrid.Children.Add(scrollView);

            // Services
            var servicesLayout = new StackLayout { Spacing = 0 };
            Grid.SetRow(servicesLayout, 3);

            var servicesLabel = new Label {
                Style = (Style)GetStaticResource("SubTitleLabelStyle"),
                Text = Translate("LBL_Services")
            };
            servicesLabel.Padding = (Thickness)GetStaticResource("PaddingHorizontalMargins");
            servicesLayout.Children.Add(servicesLabel);

            var bookingItemsCollectionView = new CollectionView();
            bookingItemsCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "Outlet.BookingItems");
            bookingItemsCollectionView.SelectionMode = SelectionMode.None;
            bookingItemsCollectionView.HeightRequest = 160;
            bookingItemsCollectionView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 0 };

            var bookingItemTemplate = new DataTemplate();
            var bookingItemTemplateLoader = new TenantOutletView.BookingItemTemplateLoader();
            bookingItemTemplateLoader.parentValues = new object[] { bookingItemTemplate, bookingItemsCollectionView, servicesLayout, contentGrid, this };
            bookingItemTemplateLoader.root = this;
            ((IDataTemplate)bookingItemTemplate).LoadTemplate = bookingItemTemplateLoader.LoadDataTemplate;
            bookingItemsCollectionView.ItemTemplate = bookingItemTemplate;
            servicesLayout.Children.Add(bookingItemsCollectionView);

            contentGrid.Children.Add(servicesLayout);

            var backButton = new Button {
                Style = (Style)GetStaticResource("PageBackButtonStyle"),
                VerticalOptions = LayoutOptions.Start
            };
            contentGrid.Children.Add(backButton);

            Content = contentGrid;
        }

        /// <summary>
        /// The command is bound by path on the page's binding context, so each caller passes a view
        /// model command name such as CommandPhone.
        /// </summary>
        private Button CreateContactButton(string icon, string commandPath) {
            var button = new Button {
                Style = (Style)GetStaticResource("ButtonFont"),
                Text = icon
            };
            button.SetBinding(Button.CommandProperty, commandPath);
            button.SetDynamicResource(Button.FontSizeProperty, "LargeSize");
            button.CornerRadius = 0;
            button.WidthRequest = 60;
            return button;
        }

        private static BoxView CreateContactDivider() {
            var divider = new BoxView();
            divider.SetDynamicResource(BoxView.ColorProperty, "Primary");
            divider.WidthRequest = 1;
            return divider;
        }

        /// <summary>
        /// Page resources take priority over application resources with the same key, and a missing
        /// key throws at page construction.
        /// </summary>
        private object GetStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out object value)) {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        private static string Translate(string key) {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Loads one booking item card of the outlet.
        /// </summary>
        private sealed class BookingItemTemplateLoader {
            internal object[] parentValues;
            internal TenantOutletView root;

            /// <summary>
            /// Runs each time the collection view needs a new card and returns what the page's
            /// LoadOutletItemTemplate builds.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadOutletItemTemplate();
        }
    }
}
