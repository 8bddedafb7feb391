/*
 * Builds in code the item template for a list of accounting transactions: each item is a shadowed
 * card with three rows showing the date and transaction number, the description, and the payment
 * method beside the amount. GetStaticResource looks up converters, styles and spacing in the
 * page's resources first and then in the application's. All bindings are by property name, so they
 * resolve against whatever binding context each templated item receives.
 */
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlFilePath("Views\\QueryAccountingTransactionView.xaml")]
    public partial class QueryAccountingTransactionView : ContentPageBase
    {
        /// <summary>
        /// Looks in this page's Resources first, then in the application's; a key found in neither
        /// fails in the application dictionary's indexer instead of returning null. Callers cast
        /// the result directly, so a resource of the wrong type throws at the cast.
        /// </summary>
        object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call builds a new control tree, so each templated item gets its own labels and
        /// grids; the root Grid is returned as object.
        /// </summary>
        object LoadDataTemplate()
        {
            var transactionDateLabel = new Label();
            Grid.SetRow(transactionDateLabel, 0);
            Grid.SetColumn(transactionDateLabel, 0);
            // A dynamic resource makes the font size follow later changes to "TinySize", unlike
            // the values read once through GetStaticResource.
            transactionDateLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
            transactionDateLabel.SetBinding(Label.TextProperty,
                new Binding("TransactionDate", converter: (IValueConverter)GetStaticResource("DateTimeOffsetConverter")));

            var transactionNoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(transactionNoLabel, 0);
            Grid.SetColumn(transactionNoLabel, 1);
            transactionNoLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
            transactionNoLabel.SetBinding(Label.TextProperty, new Binding("TransactionNo"));

            var headerGrid = new Grid
            {
                Children =
                {
                    transactionDateLabel,
                    transactionNoLabel
                }
            };
            Grid.SetRow(headerGrid, 0);

            // Row 1 of contentGrid, between headerGrid in row 0 and paymentGrid in row 2.
            var descriptionLabel = new Label();
            Grid.SetRow(descriptionLabel, 1);
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));

            // Left at the default column 0, so it sits left of amountLabel, which goes in column
            // 1.
            var paymentMethodLabel = new Label();
            paymentMethodLabel.SetBinding(Label.TextProperty, new Binding("PaymentMethod_Description"));

            var currencySymbolSpan = new Span();
            currencySymbolSpan.SetBinding(Span.TextProperty, new Binding("Currency_Symbol"));

            var amountSpan = new Span();
            amountSpan.SetBinding(Span.TextProperty,
                new Binding("Amount", converter: (IValueConverter)GetStaticResource("DecimalToCurrencyConverter")));

            // The amount text is three spans joined: the currency symbol, a literal space, and the
            // converted Amount, so symbol "€" reads as "€ " followed by the converter's output.
            var amountLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        currencySymbolSpan,
                        new Span
                        {
                            Text = " "
                        },
                        amountSpan
                    }
                }
            };
            Grid.SetColumn(amountLabel, 1);

            var paymentGrid = new Grid
            {
                Children =
                {
                    paymentMethodLabel,
                    amountLabel
                }
            };
            Grid.SetRow(paymentGrid, 2);

            // Three Auto rows size each line to its content, and zero row spacing keeps the lines
            // tight.
            var contentGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0,
                Padding = (Thickness)GetStaticResource("PaddingHorizontalMargins"),
                Children =
                {
                    headerGrid,
                    descriptionLabel,
                    paymentGrid
                }
            };
            Grid.SetColumn(contentGrid, 0);

            // The local Padding of 0 takes precedence over any padding the FrameShadow style sets;
            // the inner spacing comes from contentGrid's padding instead.
            var frame = new Frame
            {
                Style = (Style)GetStaticResource("FrameShadow"),
                Padding = new Thickness(0),
                Content = new Grid
                {
                    Children =
                    {
                        contentGrid
                    }
                }
            };

            return new Grid
            {
                Children =
                {
                    frame
                }
            };
        }
    }
}
