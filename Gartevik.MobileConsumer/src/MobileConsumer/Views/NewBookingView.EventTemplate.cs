/*
 * Builds the item template for the event list on the new-booking page. Each event renders as a
 * tappable Frame with three parts: its start and end dates, its name, and a book-now or
 * cancel-booking link chosen by the attendance flag, followed by the seat count with a translated
 * suffix. Text values are bound to the item's binding context. The tap command is read from the
 * page's binding context, so all items share one command and each passes itself as the parameter.
 * Font sizes, the date converter and the link style come from application resources, which must
 * exist when the template is inflated.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;

namespace Gartevik.MobileConsumer.Views
{
    public partial class NewBookingView : ContentPageBase
    {
        /// <summary>
        /// The factory lambda runs each time the list inflates an item, so every item gets its own
        /// labels, spans and gesture recognizer rather than sharing instances.
        /// </summary>
        private DataTemplate CreateEventTemplate()
        {
            return new DataTemplate(() =>
            {
                // The converter is looked up by key on every inflation, so a missing
                // "DateTimeOffsetConverter" resource fails here rather than when the page is
                // built.
                var dateConverter = (IValueConverter)Application.Current.Resources["DateTimeOffsetConverter"];

                var startSpan = new Span();
                // Start and end use the same converter parameter so both dates come out in one
                // format around the literal " - " separator.
                startSpan.SetBinding(Span.TextProperty, new Binding("StartAt", converter: dateConverter, converterParameter: "4"));

                var endSpan = new Span();
                endSpan.SetBinding(Span.TextProperty, new Binding("EndAt", converter: dateConverter, converterParameter: "4"));

                var dateLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            startSpan,
                            new Span{ Text = " - " },
                            endSpan
                        }
                    }
                };
                // A dynamic resource is used so the label follows later changes to the
                // "MediumSize" value instead of copying it once.
                dateLabel.SetDynamicResource(Label.FontSizeProperty, "MediumSize");

                var nameLabel = new Label{ VerticalOptions = LayoutOptions.Center };
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var seatsSpan = new Span();
                // No converter is set, so the seat count shows in the bound value's default string
                // form, followed by a space and the translated suffix.
                seatsSpan.SetBinding(Span.TextProperty, "AvailableSeats");

                var seatsLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Italic,
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            seatsSpan,
                            new Span{ Text = " " },
                            new Span{ Text = Translate("LBL_SeatsLeft") }
                        }
                    }
                };
                seatsLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");

                var tapGesture = new TapGestureRecognizer();
                // Setting source to the page makes the path resolve against the page, so
                // "BindingContext.CommandEventTapped" reaches the page view model's command, not a
                // property of the event item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandEventTapped", source: this));
                // The "." path binds to the item itself, so the shared command receives the tapped
                // event as its parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                return new Frame
                {
                    GestureRecognizers = { tapGesture },
                    Content = new StackLayout
                    {
                        Children =
                        {
                            dateLabel,
                            nameLabel,
                            new StackLayout
                            {
                                Spacing = 0,
                                Children =
                                {
                                    new Label
                                    {
                                        // Both link labels start hidden and become visible only
                                        // through their DataTrigger, so when neither trigger
                                        // matches, no link is shown.
                                        Style = (Style)Application.Current.Resources["LinkLabelStyle"],
                                        HorizontalOptions = LayoutOptions.Center,
                                        IsVisible = false,
                                        Text = Translate("BTN_BookNow"),
                                        Triggers =
                                        {
                                            new DataTrigger(typeof(Label))
                                            {
                                                // This trigger shows the book-now link when
                                                // IsAttending matches "False". The next label's
                                                // trigger matches "True", so at most one of the two
                                                // links is visible.
                                                Binding = new Binding("IsAttending"),
                                                Value = "False",
                                                Setters =
                                                {
                                                    new Setter { Property = IsVisibleProperty, Value = true }
                                                }
                                            }
                                        }
                                    },
                                    new Label
                                    {
                                        Style = (Style)Application.Current.Resources["LinkLabelStyle"],
                                        HorizontalOptions = LayoutOptions.Center,
                                        IsVisible = false,
                                        Text = Translate("BTN_CancelBooking"),
                                        Triggers =
                                        {
                                            new DataTrigger(typeof(Label))
                                            {
                                                Binding = new Binding("IsAttending"),
                                                Value = "True",
                                                Setters =
                                                {
                                                    new Setter { Property = IsVisibleProperty, Value = true }
                                                }
                                            }
                                        }
                                    },
                                    seatsLabel
                                }
                            }
                        }
                    }
                };
            });
        }

        /// <summary>
        /// Resolves a key through TranslateExtension in code with a null service provider. The
        /// resulting string is assigned once, so the text does not change until the template
        /// creates new views.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
