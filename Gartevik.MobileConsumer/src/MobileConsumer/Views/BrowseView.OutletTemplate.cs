/*
 * Builds the outlet tiles that BrowseView shows, using a template factory that creates a fresh
 * recognizer, icon, label, grids and frame for each item. The tap command is bound from the page's
 * binding context, while the tap parameter, icon and name are bound from the item.
 */
using FFImageLoading.Forms;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.Views
{
    public partial class BrowseView : ContentPageBase
    {
        /// <summary>
        /// Tile for a single outlet: icon on top, bold name below; tapping it selects the outlet.
        /// </summary>
        private DataTemplate CreateOutletTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The page is the binding source because inside the template the binding context
                // is the outlet item. Going through BindingContext keeps the command in step with
                // the page's view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandOutletSelected", source: this));
                // The "." path passes the whole outlet item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var icon = new CustomImage();
                icon.SetBinding(CachedImage.SourceProperty, new Binding("IconUrl"));
                icon.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);

                var nameLabel = new Label
                {
                    Padding = new Thickness(2),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold
                };
                // The label goes in row 1 and the icon stays in row 0 by default. With star
                // heights of 3 and 2, the icon gets three fifths of the frame's height.
                Grid.SetRow(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                // Using a dynamic resource means the font size follows the "TinySize" resource if
                // it is replaced at runtime.
                nameLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");

                var contentGrid = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
                    }
                };
                contentGrid.Children.Add(icon);
                contentGrid.Children.Add(nameLabel);

                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 0,
                    Content = contentGrid
                };

                var tile = new Grid
                {
                    Padding = new Thickness(5),
                    HeightRequest = 80,
                    WidthRequest = 150
                };
                // The recognizer is on the outer grid, so a tap anywhere on the tile, padding
                // included, selects the outlet.
                tile.GestureRecognizers.Add(tapGesture);
                tile.Children.Add(frame);

                return tile;
            });
        }
    }
}
