/*
 * Builds the item template for the payment method choices, in which each item shows as a tappable
 * frame with an icon above a centered bold description. A tap runs the page's bound command and
 * passes that item as its parameter.
 */
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.Views {
    public partial class BookingPaymentView : global::Gartevik.Core.Base.ContentPageBase {

        private DataTemplate CreatePaymentMethodTemplate() {
            return new DataTemplate(() => {
                var tapGesture = new TapGestureRecognizer();
                // The source is the page, so the command comes from the page's BindingContext
                // rather than from the item, which is the template's own context.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandPaymentMethodTapped", source: this));
                // "." binds the whole item, so the command receives the tapped payment method
                // object.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var icon = new Image();
                icon.SetBinding(Image.SourceProperty, "IconUrl");

                var description = new Label {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetRow(description, 1);
                description.SetBinding(Label.TextProperty, "Description");
                description.SetDynamicResource(Label.FontSizeProperty, "LittleSize");

                // The star row gives the icon whatever height the auto-sized description row
                // leaves.
                var grid = new Grid {
                    WidthRequest = 120,
                    RowSpacing = 0,
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                grid.Children.Add(icon);
                grid.Children.Add(description);

                // The page's resources are checked first, then the application's, whose indexer
                // throws if the key is missing.
                var frame = new Frame {
                    Style = Resources.TryGetValue("InputFrameStyle", out var style)
                        ? (Style)style
                        : (Style)Application.Current.Resources["InputFrameStyle"],
                    Content = grid
                };
                // A dynamic resource makes the background follow later changes to that resource.
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
                frame.GestureRecognizers.Add(tapGesture);
                return frame;
            });
        }
    }
}
