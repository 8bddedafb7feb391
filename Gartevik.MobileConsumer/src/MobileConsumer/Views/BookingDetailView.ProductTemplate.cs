/*
 * Builds, in code, the visual tree for one booking line item: a frame holding the item name and,
 * beneath it, a three-column grid of quantity, unit price and net amount. Most values bind to the
 * row's own binding context, but the currency symbols bind through the page element named
 * "bookingDetailView", so they come from the page-level booking. The finished frame is returned as
 * a plain object.
 */
using System;
using Gartevik.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class BookingDetailView : ContentPageBase
    {
        private object LoadDataTemplate()
        {
            var itemNameLabel = new Label();
            // The binding path is resolved against whatever binding context the label gets from
            // its parent at run time.
            itemNameLabel.SetBinding(Label.TextProperty, new Binding("ItemName"));

            var innerLayout = new StackLayout
            {
                Spacing = 0,

                Children
                =
                {
                    itemNameLabel,
                },
            };

            var outerLayout = new Frame
            {
                Content = innerLayout,
            };

            // Looks the element up in the XAML name scope, so the currency bindings depend on an
            // element with that exact name existing there.
            var currencySource = this.FindByName("bookingDetailView");

            var quantitySpan = new Span();
            // N0 gives grouped digits and no decimals, e.g. 1234 becomes "1,234" under an en-US
            // culture; the separator follows the current culture.
            quantitySpan.SetBinding(Span.TextProperty, new Binding("Quantity", stringFormat: "{0:N0}"));

            var unitPriceCurrencySpan = new Span();
            // Because an explicit source is given, the path starts at the found element, not the
            // row item, and walks into its BindingContext.
            unitPriceCurrencySpan.SetBinding(Span.TextProperty, new Binding("BindingContext.Booking.Currency_Symbol", source: currencySource));

            var unitPriceSpan = new Span();
            // N2 always shows two decimals, e.g. 12.5 becomes "12.50".
            unitPriceSpan.SetBinding(Span.TextProperty, new Binding("UnitPrice", stringFormat: "{0:N2}"));

            var netAmountCurrencySpan = new Span();
            netAmountCurrencySpan.SetBinding(Span.TextProperty, new Binding("BindingContext.Booking.Currency_Symbol", source: currencySource));

            var netAmountSpan = new Span();
            netAmountSpan.SetBinding(Span.TextProperty, new Binding("NetAmount", stringFormat: "{0:N2}"));

            var unitPriceLabel = new Label
            {
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        unitPriceCurrencySpan,
                        new Span { Text = " " },
                        unitPriceSpan,
                    }
                },
                VerticalOptions = LayoutOptions.Center
            };
            // Column 1 is the second Star column.
            Grid.SetColumn(unitPriceLabel, 1);

            var netAmountLabel = new Label
            {
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        netAmountCurrencySpan,
                        new Span { Text = " " },
                        netAmountSpan,
                    }
                },
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(netAmountLabel, 2);

            // The two Star columns split the width left over after the Auto column, which is sized
            // to the bold net amount.
            var innerGridView = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },

                Children =
                {
                    new StackLayout
                    {
                        // This stack has no column set, so it falls into column 0.
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label
                            {
                                // The row shows as, e.g., "x 3".
                                FormattedText = new FormattedString
                                {
                                    Spans =
                                    {
                                        new Span { Text = "x " },
                                        quantitySpan,
                                    }
                                },
                                VerticalOptions = LayoutOptions.Center,
                            }
                        }
                    },

                    unitPriceLabel,

                    netAmountLabel,
                }
            };

            // Added after the name label, so the grid sits below it.
            innerLayout.Children.Add(innerGridView);


            // The returned object is the outer frame; the inner layout is reached only through it.
            return outerLayout;
        }

    }
}
