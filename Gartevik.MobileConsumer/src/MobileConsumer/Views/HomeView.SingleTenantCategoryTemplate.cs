/*
 * Builds the row template for a list of single-tenant categories: each item becomes a 70-unit-high
 * frame with an image on the left and a bold name above a smaller description on the right.
 * Tapping a row invokes a command on the page's view model, passing the tapped item.
 */
using Gartevik.Core.Base;
using Gartevik.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Services;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using static Xamarin.Forms.Internals.GIFBitmap;
using Gartevik.Core;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Helpers;
using System.ComponentModel;
using Gartevik.Controls;
using FFImageLoading.Forms;

namespace Gartevik.MobileConsumer.Views
{
    public partial class HomeView : ContentPageBase
    {
        private DataTemplate CreateSingleTenantCategoryTemplate()
        {
            // The factory runs once per displayed item, so each row gets its own controls; the
            // item becomes the row's BindingContext, against which the relative paths below
            // resolve.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Padding = new Thickness(0d),
                    HeightRequest = 70d
                };

                var tapGesture = new TapGestureRecognizer();
                // The item itself is the row's context, so the command is taken from the
                // BindingContext of the element named "homeView" instead.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CommandSingleTenantCategorySelected", source: this.FindByName<object>("homeView")));
                // The path "." passes the whole item as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                // The Auto column takes the image's requested 112-unit width, and the Star column
                // gives the text the rest.
                var outerGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var image = new CustomImage
                {
                    WidthRequest = 112d,
                    Aspect = Aspect.AspectFill
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding("IconUrl"));
                image.SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");
                outerGrid.Children.Add(image);

                // The name row sizes to its text, and the description fills whatever height
                // remains of the 70.
                var textGrid = new Grid
                {
                    RowSpacing = 0d,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };
                Grid.SetColumn(textGrid, 1);

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                textGrid.Children.Add(nameLabel);

                var descriptionLabel = new Label();
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetRow(descriptionLabel, 1);
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                textGrid.Children.Add(descriptionLabel);

                outerGrid.Children.Add(textGrid);
                frame.Content = outerGrid;
                return frame;
            });
        }
    }
}
