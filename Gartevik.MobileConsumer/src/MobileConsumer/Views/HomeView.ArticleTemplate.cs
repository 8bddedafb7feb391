/*
 * Builds, in code, the card that shows one article: a fixed 240 by 120 grid holding a rounded,
 * shadow-styled frame with the thumbnail in the left half and the bold title and short text in the
 * right half. The card binds to the article item it receives as BindingContext. Tapping it sends
 * that item to the page view model's article-selected command.
 */
using FFImageLoading.Forms;
using Gartevik.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class HomeView : Core.Base.ContentPageBase
    {
        private object CreateArticleTemplate()
        {
            var card = new Grid
            {
                HeightRequest = 120d,
                WidthRequest = 240d
            };

            var tap = new TapGestureRecognizer();
            // The card's own BindingContext is the article, so the command is found by binding to
            // this page and reading the page's BindingContext instead.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandArticleSelected", source: this));
            // Path "." passes the whole bound article as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            card.GestureRecognizers.Add(tap);

            object frameShadow;
            // Looks in the page's resources first and falls back to the application's; if neither
            // has the key, the cast below yields a null Style.
            if (!Resources.TryGetValue("FrameShadow", out frameShadow))
                Application.Current.Resources.TryGetValue("FrameShadow", out frameShadow);

            var frame = new Frame
            {
                Style = (Style)frameShadow,
                Padding = new Thickness(0d),
                CornerRadius = 20f
            };

            // Two equal star columns split the card's 240 width evenly, about 120 each, between
            // the image and the text.
            var content = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) }
                },
                ColumnSpacing = 0d
            };

            var thumbnail = new CustomImage
            {
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true
            };
            Grid.SetRow(thumbnail, 0);
            thumbnail.SetBinding(CachedImage.SourceProperty, new Binding("ThumbnailURL"));
            content.Children.Add(thumbnail);

            // The title row sizes to its text, and the star row gives the short content whatever
            // height remains.
            var texts = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0d,
                Padding = new Thickness(5d)
            };
            Grid.SetColumn(texts, 1);

            var title = new Label
            {
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(title, 0);
            // Dynamic resources re-apply when the resource value changes at runtime, unlike a
            // one-time lookup.
            title.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
            title.SetBinding(Label.TextProperty, new Binding("Title"));
            title.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            texts.Children.Add(title);

            var shortContent = new Label();
            Grid.SetRow(shortContent, 1);
            shortContent.SetDynamicResource(Label.FontSizeProperty, "TinySize");
            shortContent.SetBinding(Label.TextProperty, new Binding("ShortContent"));
            shortContent.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            texts.Children.Add(shortContent);

            content.Children.Add(texts);
            frame.Content = content;
            card.Children.Add(frame);

            return card;
        }
    }
}
