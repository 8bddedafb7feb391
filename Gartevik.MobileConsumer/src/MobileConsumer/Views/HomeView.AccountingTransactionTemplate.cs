/*
 * Builds, in code, the data template HomeView uses to show each accounting transaction as a
 * tappable card. Each card wraps a rounded, accent-coloured frame holding three equal rows:
 * creation date, currency symbol plus amount, and description, all bound to the item. Tapping a
 * card runs a command on the page's binding context with the tapped item as parameter. Styles and
 * converters come from a lookup that tries page resources before application resources.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Xamarin.CommunityToolkit.UI.Views;
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using System.Net.Http;
using Xamarin.Forms.PancakeView;

namespace Gartevik.MobileConsumer.Views
{
    public partial class HomeView : ContentPageBase
    {

        private DataTemplate CreateAccountingTransactionTemplate()
        {
            // The factory runs once per displayed item, so no card shares controls with another.
            return new DataTemplate(() =>
            {
                var cardGrid = new Grid
                {
                    HeightRequest = 90,
                    WidthRequest = 160
                };

                var tapGesture = new TapGestureRecognizer();
                // The source is the page, so this path resolves against the page's view model and
                // not the transaction item that is each card's binding context.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandAccountingTransactionSelected", source: this));
                // Path "." passes the whole bound transaction as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                cardGrid.GestureRecognizers.Add(tapGesture);

                var frame = new Frame
                {
                    Style = (Style)GetStaticResource("FrameShadow"),
                    Padding = new Thickness(0),
                    CornerRadius = 20
                };
                // A dynamic resource, unlike the static lookups, updates the card if "Accent" is
                // replaced at runtime.
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");

                var contentGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };

                var dateLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center
                };
                dateLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                dateLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
                // Row defaults to 0; the converter also receives the literal parameter "1".
                dateLabel.SetBinding(Label.TextProperty, new Binding("CreatedDate", converter: (IValueConverter)GetStaticResource("DateTimeOffsetConverter"), converterParameter: "1"));
                contentGrid.Children.Add(dateLabel);

                var amountLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                // The three star rows split the grid evenly, so each label gets about a third of
                // the card's height.
                Grid.SetRow(amountLabel, 1);
                amountLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");

                var amountText = new FormattedString();
                var currencySpan = new Span();
                currencySpan.SetBinding(Span.TextProperty, new Binding("Currency_Symbol"));
                amountText.Spans.Add(currencySpan);
                // A literal space span keeps the symbol and the converted amount apart.
                amountText.Spans.Add(new Span { Text = " " });
                var valueSpan = new Span();
                valueSpan.SetBinding(Span.TextProperty, new Binding("Amount", converter: (IValueConverter)GetStaticResource("DecimalToCurrencyConverter")));
                amountText.Spans.Add(valueSpan);
                amountLabel.FormattedText = amountText;
                contentGrid.Children.Add(amountLabel);

                // Tail truncation cuts long descriptions so they stay within the bottom third.
                var descriptionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(descriptionLabel, 2);
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                contentGrid.Children.Add(descriptionLabel);

                frame.Content = contentGrid;
                cardGrid.Children.Add(frame);

                return cardGrid;
            });
        }

        /// <summary>
        /// Returns null when neither dictionary has the key; the callers' casts then yield a null
        /// style or converter instead of throwing.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
