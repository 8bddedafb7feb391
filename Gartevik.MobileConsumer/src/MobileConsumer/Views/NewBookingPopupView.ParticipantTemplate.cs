/*
 * Builds the data template for each participant row: a tappable frame holding a grid with the line
 * number, contact name, membership name and price. Tapping passes the row item to a command on the
 * page's binding context, and the price shows the booking's currency symbol taken from that same
 * page context.
 */
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class NewBookingPopupView : Core.Base.ContentPageBase
    {
        private DataTemplate CreateParticipantItemTemplate()
        {
            // The factory runs once per displayed item, so each row gets its own frame, gesture
            // and bindings.
            return new DataTemplate(() =>
            {
                var participantFrame = new Frame();

                var tapGesture = new TapGestureRecognizer();
                // With the page as the source, the command comes from the page's BindingContext
                // instead of the row item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CommandParticipantTapped", source: this));
                // The path "." passes the whole participant item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                participantFrame.GestureRecognizers.Add(tapGesture);

                // The line number takes a fixed 20-unit column, the name and membership take the
                // remaining width, and the price column sizes to fit its content.
                var grid = new Grid
                {
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("20,*,Auto"),
                    RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto"),
                    RowSpacing = 0d
                };

                var lineNoLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(lineNoLabel, 0);
                // Spanning both rows lets the number centre beside the two text lines.
                Grid.SetRowSpan(lineNoLabel, 2);
                // LineNo 1234 shows as "#1,234" under a culture that groups digits with commas.
                lineNoLabel.SetBinding(Label.TextProperty, new Binding("LineNo", stringFormat: "#{0:N0}"));
                lineNoLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
                grid.Children.Add(lineNoLabel);

                var contactNameLabel = new Label();
                Grid.SetColumn(contactNameLabel, 1);
                contactNameLabel.SetBinding(Label.TextProperty, new Binding("ContactName"));
                grid.Children.Add(contactNameLabel);

                var membershipLabel = new Label();
                Grid.SetColumn(membershipLabel, 1);
                Grid.SetRow(membershipLabel, 1);
                membershipLabel.SetBinding(Label.TextProperty, new Binding("Membership_Name"));
                membershipLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                grid.Children.Add(membershipLabel);

                var priceLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold
                };
                // No row is set, so the price sits in row 0 beside the contact name.
                Grid.SetColumn(priceLabel, 2);

                var currencySpan = new Span();
                // The currency comes from the page's Booking and is the same on every row, while
                // the amount comes from each item.
                currencySpan.SetBinding(Span.TextProperty,
                    new Binding("BindingContext.Booking.Currency_Symbol", source: this));
                var separatorSpan = new Span { Text = " " };
                var priceSpan = new Span();
                priceSpan.SetBinding(Span.TextProperty, new Binding("Price", stringFormat: "{0:N2}"));

                var formattedPrice = new FormattedString();
                formattedPrice.Spans.Add(currencySpan);
                formattedPrice.Spans.Add(separatorSpan);
                formattedPrice.Spans.Add(priceSpan);
                priceLabel.FormattedText = formattedPrice;
                grid.Children.Add(priceLabel);

                participantFrame.Content = grid;
                return participantFrame;
            });
        }
    }
}
