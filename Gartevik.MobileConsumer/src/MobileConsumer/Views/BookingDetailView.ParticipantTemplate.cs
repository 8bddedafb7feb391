/*
 * Builds the item template for the booking's participant list and reacts to three expanders on the
 * page. Each participant row shows the contact and membership names on the left and a bold price
 * on the right. The three handlers work the same way. When their expander opens while
 * NavigationExtension.modifyRestricted is set, the scroll view moves down by the summed header
 * heights of all three expanders.
 */
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Xamarin.Essentials;
using Gartevik.Shared;

namespace Gartevik.MobileConsumer.Views
{
    public partial class BookingDetailView : ContentPageBase
    {
        /// <summary>
        /// The factory lambda runs for each rendered item, so every row gets its own grid and
        /// labels, bound to that item's context.
        /// </summary>
        private DataTemplate CreateParticipantItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    RowSpacing = 0
                };

                var contactName = new Label();
                // No row is set, so the name stays in row 0, beside the price.
                Grid.SetColumn(contactName, 0);
                contactName.SetBinding(Label.TextProperty, "ContactName");
                grid.Children.Add(contactName);

                var membershipName = new Label();
                Grid.SetColumn(membershipName, 0);
                Grid.SetRow(membershipName, 1);
                membershipName.SetBinding(Label.TextProperty, "Membership_Name");
                // The font size follows the TinySize resource and updates if that resource is
                // replaced.
                membershipName.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                grid.Children.Add(membershipName);

                var currencySpan = new Span();
                // The currency comes from the page, not the item. The binding source is this page,
                // so the path goes through the page's BindingContext to its Booking.
                currencySpan.SetBinding(Span.TextProperty, new Binding("BindingContext.Booking.Currency_Symbol", source: this));
                var priceSpan = new Span();
                // N2 gives two decimals with group separators, for example 1234.5 becomes 1,234.50
                // under an English culture.
                priceSpan.SetBinding(Span.TextProperty, new Binding("Price", stringFormat: "{0:N2}"));

                var formattedPrice = new FormattedString();
                formattedPrice.Spans.Add(currencySpan);
                // The literal space keeps the symbol apart from the amount, as in "$ 12.00".
                formattedPrice.Spans.Add(new Span { Text = " " });
                formattedPrice.Spans.Add(priceSpan);

                var price = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FormattedText = formattedPrice
                };
                // The row stays 0, so the price lines up with the contact name. The Auto column
                // fits the price text and the Star column takes the rest.
                Grid.SetColumn(price, 1);
                grid.Children.Add(price);

                return new Frame { Content = grid };
            });
        }

        private void OnAccessoriesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded" && NavigationExtension.modifyRestricted){       
                    // Only opening triggers a scroll, and collapsing does nothing. The offset adds
                    // all three header heights to the current position without animation. It is
                    // queued onto the main thread and not awaited.
                    if (expanderAccessories.IsExpanded)
                        MainThread.InvokeOnMainThreadAsync(() => Scroll.ScrollToAsync(0,Scroll.ScrollY + expanderAccessories.Header.Height+expanderPayments.Header.Height+expanderParticipants.Header.Height,false));
            }
        }

        private void OnPaymentsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded" && NavigationExtension.modifyRestricted)
            {
                // The distance matches the accessories handler, whichever expander opened.
                if (expanderPayments.IsExpanded)
                    MainThread.InvokeOnMainThreadAsync(() => Scroll.ScrollToAsync(0, Scroll.ScrollY + expanderAccessories.Header.Height + expanderPayments.Header.Height + expanderParticipants.Header.Height, false));
            }
        }

        private void OnParticipantsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded" && NavigationExtension.modifyRestricted)
            {
                // The offset is the same three-header sum as the other two handlers.
                if (expanderParticipants.IsExpanded)
                    MainThread.InvokeOnMainThreadAsync(() => Scroll.ScrollToAsync(0, Scroll.ScrollY + expanderAccessories.Header.Height + expanderPayments.Header.Height + expanderParticipants.Header.Height, false));
            }
        }
    }
}
