/*
 * Builds the item template for bookings on the home page: each item becomes a rounded frame
 * holding a centered label bound to the item's Name. Tapping the frame runs
 * CommandBookingItemSelected from the page's BindingContext with the tapped item as parameter,
 * while IsSelected triggers recolor the frame and label from theme resources.
 */
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Shared;
using Gartevik.Shared.Models;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class HomeBackendView : ContentPageBase
    {
        private DataTemplate CreateBookingItemTemplate()
        {
            // The factory runs for each item the template creates, so every item gets its own
            // frame, tap recognizer and triggers.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Margin = new Thickness(5d, 2d),
                    Padding = new Thickness(5d),
                    MinimumWidthRequest = 40d,
                    MinimumHeightRequest = 20d,
                    HeightRequest = 20d,
                    CornerRadius = 10f
                };

                var tap = new TapGestureRecognizer();
                // The source is the page itself because inside the template the BindingContext is
                // the booking item, which does not carry the command.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandBookingItemSelected", source: this));
                // The "." path passes the whole bound item to the command.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                var frameTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                // A DynamicResource keeps the highlight following the current value of Accent
                // instead of a color fixed when the template is built.
                frameTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = new DynamicResource("Accent")
                });
                frame.Triggers.Add(frameTrigger);

                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, new Binding("Name"));
                label.SetDynamicResource(Label.FontSizeProperty, "LittleSize");

                var labelTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                labelTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = new DynamicResource("LabelColorInverted")
                });
                label.Triggers.Add(labelTrigger);

                frame.Content = label;
                return frame;
            });
        }
    }
}
