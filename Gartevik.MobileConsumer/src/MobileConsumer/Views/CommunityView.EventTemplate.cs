/*
 * Builds the data template that shows one community event as a tappable card. Each item gets a
 * padded fixed-size grid holding a shadowed frame, with a stack of three labels: the event name,
 * its start time passed through a converter, and its seat count followed by translated text.
 * Tapping the frame runs a command taken from the page's view model and passes the tapped event to
 * it. Styles and converters are looked up through FindStaticResource, which checks the page's own
 * resources before the application's.
 */
using System;

using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class CommunityView : ContentPageBase
    {
        private DataTemplate CreateEventItemTemplate()
        {
            // The factory runs for each item the list shows, so every card gets its own controls;
            // static resources are read at that moment, while the SetDynamicResource keys keep
            // following later changes to the resource.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = (Thickness)FindStaticResource("PaddingHorizontalMargins"),
                    WidthRequest = 180d,
                    HeightRequest = 90d
                };

                var frame = new Frame
                {
                    Style = (Style)FindStaticResource("FrameShadow")
                };
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");

                var tapGesture = new TapGestureRecognizer();
                // The source is the page, not the item, so the command comes from the page's
                // BindingContext; the "." binding passes the event item itself as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandEventTapped", source: this));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                var stack = new StackLayout
                {
                    Spacing = 0d
                };

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold
                };
                nameLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
                nameLabel.SetBinding(Label.TextProperty, "Name");
                stack.Children.Add(nameLabel);

                var startLabel = new Label();
                startLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                startLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
                startLabel.SetBinding(Label.TextProperty, new Binding("StartAt",
                    converter: (IValueConverter)FindStaticResource("DateTimeOffsetConverter"),
                    converterParameter: "3"));
                stack.Children.Add(startLabel);

                var seatsLabel = new Label();
                seatsLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                seatsLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
                seatsLabel.FontAttributes = FontAttributes.Italic;

                var seatsText = new FormattedString();
                var seatsCountSpan = new Span();
                seatsCountSpan.SetBinding(Span.TextProperty, "AvailableSeats");
                seatsText.Spans.Add(seatsCountSpan);
                // The literal space keeps the seat number and the translated text apart.
                seatsText.Spans.Add(new Span { Text = " " });
                var seatsLeftSpan = new Span
                {
                    Text = (string)((IMarkupExtension)new TranslateExtension { Text = "LBL_SeatsLeft" }).ProvideValue(null)
                };
                seatsText.Spans.Add(seatsLeftSpan);
                seatsLabel.FormattedText = seatsText;
                stack.Children.Add(seatsLabel);

                frame.Content = stack;
                grid.Children.Add(frame);
                return grid;
            });
        }

        /// <summary>
        /// Page resources win over application resources; if neither holds the key, the application
        /// dictionary's indexer throws.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
