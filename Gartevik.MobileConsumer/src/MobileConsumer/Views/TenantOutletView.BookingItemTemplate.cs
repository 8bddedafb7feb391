/*
 * Builds the card template for the booking items listed on the outlet page, as one part of the
 * partial TenantOutletView. LoadOutletItemTemplate returns a Grid wrapping a tappable Frame.
 * Inside it, a two-row grid puts an image in the star row above a text block in the auto row. The
 * text block itself stacks the item's name and price over a centred "book now" link label. Most
 * styling comes from Application.Current.Resources, read once when the template is built. The link
 * text is translated at that same moment through TranslateExtension.ProvideValue, so the whole
 * card picks up shared resources and translation when it is created rather than as they change.
 * The font size, bound with DynamicResource to "LittleSize", is the one value that follows
 * resource changes afterwards.
 */
using System;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Core.Base;
using Gartevik.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Markup;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Newtonsoft.Json;

namespace Gartevik.MobileConsumer.Views
{
    public partial class TenantOutletView : ContentPageBase
    {
        /// <summary>
        /// Bindings here use the booking item as context, except the tap command, which uses source:
        /// this to reach the page's view model, since the item has no CommandBookingItemSelected; the
        /// parameter "." passes the tapped item itself.
        /// </summary>
        private object LoadOutletItemTemplate()
        {
            // Item template for one card of the outlet's booking items; each cell's BindingContext
            // is a BookingItem, so every binding without a source resolves against that item.
            return new Grid
            {
                Children =
                {
                    new Frame
                    {
                        // The shadow style is read by indexer when the card is built, not bound
                        // dynamically, so replacing "FrameShadow" later does not restyle existing
                        // cards. The "as Style" cast gives null, leaving the default look, if that
                        // entry holds some other type. Zero padding lets the image reach the
                        // frame's rounded edges. Because the tap recognizer sits on the Frame, a
                        // tap anywhere on the card fires the command.
                        Style = Application.Current.Resources["FrameShadow"] as Style,
                        WidthRequest = 150,
                        Padding = new Thickness(0),
                        CornerRadius = 20,
                        GestureRecognizers =
                        {
                             new TapGestureRecognizer {  }
                            .Bind(TapGestureRecognizer.CommandProperty, "BindingContext.CommandBookingItemSelected", source: this)
                            .Bind(TapGestureRecognizer.CommandParameterProperty, ".")
                        },
                        Content = new Grid
                        {
                            RowDefinitions = Rows.Define(GridLength.Star, GridLength.Auto),
                            Children =
                            {
                                new Image()
                                {
                                    // AspectFill scales the image to cover the star row, cropping
                                    // whatever overflows, while the auto row below keeps only the
                                    // height of the text. nameof(TenantOutlet.IconUrl) compiles to
                                    // the plain path "IconUrl", which is resolved against the
                                    // bound BookingItem at runtime, not against TenantOutlet.
                                    Aspect= Aspect.AspectFill,
                                    Margin= new Thickness(0),
                                }.Bind(Image.SourceProperty,nameof(TenantOutlet.IconUrl)),
                                new Grid
                                {
                                    RowDefinitions = Rows.Define(GridLength.Star, GridLength.Auto),
                                    Children =
                                    {
                                        new StackLayout
                                        {
                                            // Currency_Symbol is a string path, not nameof, so it
                                            // is not checked against BookingItem. The whole price
                                            // label, symbol included, is hidden when
                                            // NullToBoolConverter reports no Price.
                                            Padding=(Thickness)Application.Current.Resources["PaddingHorizontalMargins"],
                                            Spacing=0,

                                            Children={
                                                new Label{FontAttributes = FontAttributes.Bold, MaxLines=1, }.Bind(Label.TextProperty,nameof(TenantOutlet.Name)),
                                                new Label{FormattedText= new FormattedString(){
                                                    Spans={
                                                        new Span().Bind(Span.TextProperty, "Currency_Symbol"),
                                                        new Span
                                                        {
                                                            Text= " "
                                                        },
                                                        new Span().Bind(Span.TextProperty,nameof(BookingItem.Price),converter: Application.Current.Resources["DecimalToCurrencyConverter"] as IValueConverter)
                                                    }

                                                }
                                                }.Bind(Label.IsVisibleProperty,nameof(BookingItem.Price),converter: (Application.Current.Resources["NullToBoolConverter"] as Xamarin.Forms.IValueConverter)).DynamicResource(Label.FontSizeProperty, "LittleSize")
                                            }
                                        },
                                        new Label
                                        {
                                            Style = Application.Current.Resources["LinkLabelStyle"] as Style,
                                            HorizontalOptions = LayoutOptions.Center,
                                            Text = (string)((IMarkupExtension)new TranslateExtension { Text = "BTN_BookNow" }).ProvideValue(null)
                                        }.Row(1)
                                    }
                                }.Row(1)
                            }
                        }
                    }
                }
            };
        }
    }
}
