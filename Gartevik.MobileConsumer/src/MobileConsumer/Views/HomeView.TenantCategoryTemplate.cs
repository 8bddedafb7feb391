/*
 * Builds, in code, the item template for tenant categories. Each item is a 70-unit-high frame with
 * an image on the left and a bold name above a smaller description on the right, bound to the
 * item's IconUrl, Name and Description. Tapping an item runs the page view model's
 * CommandSingleTenantCategorySelected with that item as the parameter.
 */
using FFImageLoading.Forms;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class HomeView : ContentPageBase
    {
        private DataTemplate CreateTenantCategoryTemplate()
        {
            // The factory builds a new control tree each time the template is instantiated, so
            // items share no views or gesture recognizers.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    HeightRequest = 70
                };

                var tapGesture = new TapGestureRecognizer();
                // The item's BindingContext is the data item, so the binding's source is the page,
                // reaching the command through the page's BindingContext.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CommandSingleTenantCategorySelected", source: this));
                // The "." path passes the data item itself to the command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                var layoutGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                // The first column is Auto, so this fixed width sets its size, and the text gets
                // the remaining Star width.
                var icon = new CustomImage { WidthRequest = 112 };
                icon.SetBinding(CachedImage.SourceProperty, "IconUrl");
                icon.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);
                // As a dynamic resource, the Accent colour follows later changes to that resource.
                icon.SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");
                layoutGrid.Children.Add(icon);

                var textGrid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star }
                    },
                    RowSpacing = 0
                };
                Grid.SetColumn(textGrid, 1);

                var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                textGrid.Children.Add(nameLabel);

                var descriptionLabel = new Label();
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                // Row 1 is Star, so the description fills whatever height the Auto name row
                // leaves.
                Grid.SetRow(descriptionLabel, 1);
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                textGrid.Children.Add(descriptionLabel);

                layoutGrid.Children.Add(textGrid);
                frame.Content = layoutGrid;
                return frame;
            });
        }
    }
}
