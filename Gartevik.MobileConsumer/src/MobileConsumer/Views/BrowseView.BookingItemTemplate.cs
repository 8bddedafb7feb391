/*
 * Builds in code the view for one booking item: a fixed-size tile with a frame holding an image
 * above a bold name caption. A tap on any part of the tile runs the item-selected command from the
 * page's view model and passes the item itself. Each call creates new controls, and every binding
 * except the command resolves against the BindingContext the tile receives.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Shared;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Gartevik.Core.Extensions;
using Gartevik.Core.Base;

namespace Gartevik.MobileConsumer.Views
{
    public partial class BrowseView : ContentPageBase
    {        

        private object LoadDataTemplate()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The source is the page, so the path reads the command from the page's view model.
            // Without it, the path would resolve against the item and find no command.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandBookingItemSelected", source: this));
            // "." binds the whole bound item, not one of its properties, as the command parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var image = new Gartevik.Controls.CustomImage
            {
                Aspect = Aspect.AspectFill,
            };
            image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("IconUrl"));

            var label = new Label
            {
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = Xamarin.Forms.FontAttributes.Bold,
            };
            // Row 1 is the 2-star row, and the image stays in default row 0, the 3-star row. With
            // an 80 height less 5 padding on each side, the 70 left splits into 42 for the image
            // and 28 for the caption.
            Grid.SetRow(label, 1);
            label.SetBinding(Label.TextProperty, new Binding("Name"));
            // A dynamic resource lets the font size follow later changes to "TinySize". If the key
            // is missing, the default size stays.
            label.SetDynamicResource(Label.FontSizeProperty, "TinySize");

            return new Grid
            {
                Padding = new Thickness(5),                
                WidthRequest = 150,
                HeightRequest = 80,
                GestureRecognizers =
                {
                    tapGestureRecognizer
                },
                Children =
                {
                    new Frame
                    {
                        // Zero padding lets the AspectFill image reach the frame's edges.
                        Padding = new Thickness(0),
                        CornerRadius = 0,
                        Content = new Grid
                        {
                            RowDefinitions = new RowDefinitionCollection
                            {
                                new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                                new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
                            },
                            RowSpacing = 0,
                            Children =
                            {
                                image,

                                label

                            }
                        }
                    }
                }
            };
        }
    }
}
