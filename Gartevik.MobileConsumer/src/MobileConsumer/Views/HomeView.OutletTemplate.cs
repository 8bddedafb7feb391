/*
 * Builds in code the tile for one outlet on the home page. An image fills the tile, with a name
 * strip laid over its bottom edge and a corner marker that shows only when the bound item is a
 * favorite. All of it sits in a rounded frame inside a fixed-height grid sized as a fraction of a
 * FlexLayout. Every binding resolves against the item the tile inherits as BindingContext, except
 * the tap command, which is read from the page's own BindingContext. Styles and sizes come from
 * FindResource, which tries the page first and then the application.
 */
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class HomeView : ContentPageBase
    {
        private object CreateOutletTile()
        {
            // The page is captured so the tap binding can use the page, not the tile's item, as
            // its source.
            var homeView = this;

            var iconImage = new global::Xamarin.Forms.Image
            {
                Aspect = global::Xamarin.Forms.Aspect.AspectFill
            };
            iconImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "IconUrl");
            // Spanning both rows lets the name strip overlay the image instead of pushing it up.
            global::Xamarin.Forms.Grid.SetRowSpan(iconImage, 2);

            var nameLabel = new global::Xamarin.Forms.Label
            {
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Name");
            // A dynamic resource keeps following later changes to that key, unlike a one-time
            // lookup.
            nameLabel.SetDynamicResource(global::Xamarin.Forms.Label.FontSizeProperty, "TinySize");
            nameLabel.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "LabelColorInverted");

            var nameGrid = new global::Xamarin.Forms.Grid
            {
                // FindResource returns object, so a missing key yields null and unboxing it to
                // Thickness throws.
                Padding = (global::Xamarin.Forms.Thickness)FindResource("PaddingHorizontalMargins"),
                Children =
                {
                    nameLabel
                }
            };
            nameGrid.SetDynamicResource(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "PrimaryDark_SemiTransparent");
            // Row 1 is the Auto row, so the strip is only as tall as the label plus padding.
            global::Xamarin.Forms.Grid.SetRow(nameGrid, 1);

            var favoriteIcon = new global::Xamarin.Forms.Label
            {
                Style = (global::Xamarin.Forms.Style)FindResource("FontIconLabel"),
                TextColor = global::Xamarin.Forms.Color.White,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start,
                Margin = new global::Xamarin.Forms.Thickness(0, 5, 5, 0),
                Text = "\uDB80\uDED1"
            };
            favoriteIcon.SetDynamicResource(global::Xamarin.Forms.Label.FontSizeProperty, "LittleSize");

            var favoriteGrid = new global::Xamarin.Forms.Grid
            {
                Padding = 0,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start,
                BackgroundColor = global::Xamarin.Forms.Color.Transparent,
                WidthRequest = 30,
                HeightRequest = 30,
                Children =
                {
                    new global::Xamarin.Forms.Shapes.Polygon
                    {
                        // The points 0,0 30,0 30,30 draw a right triangle filling the upper-right
                        // half of the 30x30 grid, behind the icon.
                        Fill = (global::Xamarin.Forms.Brush)new global::Xamarin.Forms.BrushTypeConverter().ConvertFromInvariantString("Orange"),
                        Points = (global::Xamarin.Forms.Shapes.PointCollection)new global::Xamarin.Forms.Shapes.PointCollectionConverter().ConvertFromInvariantString("0,0 30,0 30,30")
                    },
                    favoriteIcon
                }
            };
            // Hiding the grid hides the triangle and the icon together when IsFavorite is false.
            favoriteGrid.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, "IsFavorite");

            var contentGrid = new global::Xamarin.Forms.Grid
            {
                // Row 0 takes all height left after the Auto row fits the name strip.
                RowDefinitions = (global::Xamarin.Forms.RowDefinitionCollection)new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,Auto"),
                RowSpacing = 0,
                Children =
                {
                    iconImage,
                    nameGrid,
                    favoriteGrid
                }
            };

            // Children with no row set default to row 0.
            var frame = new global::Xamarin.Forms.Frame
            {
                Style = (global::Xamarin.Forms.Style)FindResource("FrameShadow"),
                Padding = 0,
                CornerRadius = 20f,
                Content = contentGrid
            };

            var tapGesture = new global::Xamarin.Forms.TapGestureRecognizer();
            // The source is the page, so this path reads the command from the page's
            // BindingContext while the tile's own context stays the item.
            tapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("BindingContext.CommandOutletSelected", source: homeView));
            // The path "." passes the tile's whole BindingContext, the outlet item, as the
            // parameter.
            tapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, ".");

            global::Xamarin.Forms.Grid __rootgrid = new global::Xamarin.Forms.Grid
            {
                HeightRequest = 120,
                Children =
                {
                    frame
                },
                GestureRecognizers =
                {
                    tapGesture
                }
            };
            // The basis is a third of the parent FlexLayout's main axis, for example about 120 of
            // a 360-unit width.
            global::Xamarin.Forms.FlexLayout.SetBasis(__rootgrid, (global::Xamarin.Forms.FlexBasis)new global::Xamarin.Forms.FlexBasis.FlexBasisTypeConverter().ConvertFromInvariantString("33.33%"));

            return __rootgrid;
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so they win over application resources with the
            // same key.
            if (Resources.TryGetValue(key, out var value))
                return value;
            // The null-conditional calls skip the app lookup when there is no current Application
            // or resource dictionary.
            Application.Current?.Resources?.TryGetValue(key, out value);
            return value;
        }
    }
}
