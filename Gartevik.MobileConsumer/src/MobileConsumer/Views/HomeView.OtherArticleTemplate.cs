/*
 * Builds the home page: the constructor sets a HomeViewModel as binding context, and
 * CreateArticleTemplate builds, in code, the tile shown for each article item. Each tile layers a
 * thumbnail under a date bar and a title bar. A tap sends the tapped item to a command on the
 * page's view model. Styles, converters and colours come through FindResource, which looks in the
 * page's own resources before the application's.
 */
using FFImageLoading.Forms;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.Resources;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPageBase
    {
        public HomeView()
        {
            // Loads the compiled XAML, creating the page's elements and resources that the later
            // lookups by name and by key search.
            InitializeComponent();

            this.BindingContext = new HomeViewModel(new HomeViewMessages(), new DialogServiceWrapper());
        }

        private DataTemplate CreateArticleTemplate()
        {
            // The factory runs once per item, so every article gets its own fresh control tree and
            // no control is shared between tiles.
            return new DataTemplate(() =>
            {
                var tile = new Grid
                {
                    HeightRequest = 120,
                    WidthRequest = 200
                };

                var tap = new TapGestureRecognizer();
                // The tile's binding context is the article item, so the command is read from the
                // named element's BindingContext, while "." passes the item itself as the
                // parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CommandArticleSelected", source: FindByName("homeView")));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                tile.GestureRecognizers.Add(tap);

                var frame = new Frame
                {
                    Style = (Style)FindResource("FrameShadow"),
                    Padding = new Thickness(0),
                    CornerRadius = 20f
                };
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");

                // With Auto,*,Auto, the top and bottom bars size to their labels and the middle
                // row takes the remaining height.
                var content = new Grid
                {
                    RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*,Auto")
                };

                var image = new CustomImage
                {
                    Aspect = Aspect.AspectFill
                };
                Grid.SetRow(image, 0);
                // Spanning all three rows lets the image fill the whole tile, with both bars drawn
                // over it.
                Grid.SetRowSpan(image, 3);
                image.SetBinding(CachedImage.SourceProperty, "ThumbnailURL");
                content.Children.Add(image);

                // No row is set, so the date bar stays in row 0.
                var dateBar = new Grid
                {
                    Padding = new Thickness(0)
                };
                dateBar.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryDark_SemiTransparent");

                var dateLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center
                };
                dateLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                dateLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
                dateLabel.SetBinding(Label.TextProperty,
                    new Binding("PublishDateTime",
                        converter: (IValueConverter)FindResource("EventsDateTimeOffsetConverter"),
                        converterParameter: "1"));
                dateBar.Children.Add(dateLabel);
                content.Children.Add(dateBar);

                var titleBar = new Grid();
                Grid.SetRow(titleBar, 2);
                titleBar.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryDark_SemiTransparent");

                var titleLabel = new Label
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                titleLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                titleLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleBar.Children.Add(titleLabel);
                content.Children.Add(titleBar);

                frame.Content = content;
                tile.Children.Add(frame);
                return tile;
            });
        }

        private object FindResource(string key)
        {
            // A page-level entry wins over an application entry with the same key. Only the page
            // lookup is guarded; the application dictionary is read by indexer.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
