/*
 * Builds the item template for the home page's category list, where each entry is a small rounded
 * frame that shows the item's Name. Tapping an entry sends that item to the page view model's
 * category command. When the item's IsSelected is true, triggers swap in the accent background and
 * the inverted label colour.
 */
using Newtonsoft.Json;
using Gartevik.Core.Base;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class HomeView : ContentPageBase
    {
        private DataTemplate CreateCategoryTemplate()
        {
            // The factory runs once per rendered item, so each entry gets its own frame, gesture
            // and triggers.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Margin = new Thickness(5, 2),
                    Padding = new Thickness(5),
                    MinimumWidthRequest = 40,
                    MinimumHeightRequest = 20,
                    HeightRequest = 20,
                    CornerRadius = 10f
                };

                var tap = new TapGestureRecognizer();
                // Inside the template the binding context is the category item, so the command is
                // reached through homeView's BindingContext instead.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandCategorySelected", source: homeView));
                // Path "." passes the bound item itself as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                var frameTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                // A DynamicResource value is looked up from resources at runtime, so a theme
                // change restyles selected entries.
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
                // When IsSelected becomes false, the trigger's setter is undone and the label's
                // default text colour returns.
                label.Triggers.Add(labelTrigger);

                frame.Content = label;
                return frame;
            });
        }
    }
}
