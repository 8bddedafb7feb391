/*
 * Builds a data template that shows each media item as a padded 100 by 100 cell holding a cropped
 * image loaded from the item's MediaURL.
 */
using FFImageLoading.Forms;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class ArticleDetailView : ContentPageBase
    {
        private static DataTemplate CreateMediaItemTemplate()
        {
            // The factory runs for each rendered item, so every cell gets its own grid and image.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    HeightRequest = 100,
                    WidthRequest = 100,
                    Padding = new Thickness(2)
                };

                var image = new CustomImage
                {
                    Aspect = Aspect.AspectFill,
                    DownsampleToViewSize = true,
                    VerticalOptions = LayoutOptions.Center
                };
                // The binding path is a plain string, so renaming MediaURL is not caught at
                // compile time.
                image.SetBinding(CachedImage.SourceProperty, "MediaURL");

                grid.Children.Add(image);
                return grid;
            });
        }
    }
}
