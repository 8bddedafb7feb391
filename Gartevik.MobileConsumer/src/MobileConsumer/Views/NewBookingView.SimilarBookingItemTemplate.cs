/*
 * Builds the data template for one selectable booking item: a pill-shaped frame with an optional
 * icon beside a centered name. The item's own bindings read IsSelected, IconUrl and Name from the
 * item. The tap command is read through this page's BindingContext, and the item is passed as the
 * parameter. Colors and font size are dynamic resources, so theme changes reach items already
 * shown.
 */
using FFImageLoading.Forms;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class NewBookingView : ContentPageBase
    {
        private DataTemplate CreateBookingItemTemplate()
        {
            // The factory runs once per shown item, so each item gets its own frame, trigger and
            // tap recognizer.
            return new DataTemplate(() =>
            {
                // A corner radius of half the 40 height gives round ends.
                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    HeightRequest = 40,
                    CornerRadius = 20,
                    WidthRequest = 150
                };
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");

                // While IsSelected matches, the background switches from Primary to Accent; when
                // it stops matching, the setter is undone.
                var selectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = new DynamicResource("Accent")
                });
                frame.Triggers.Add(selectedTrigger);

                var tap = new TapGestureRecognizer();
                // The source is the page because the command sits on the page's context, while the
                // item's context is the item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandSelectedBookingItemChanged2", source: this));
                // The path "." passes the whole bound item as the parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var icon = new CustomImage
                {
                    WidthRequest = 50
                };
                icon.SetBinding(CachedImage.SourceProperty, "IconUrl");
                icon.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);
                // The page's resources are checked first, then the application's.
                var converter = (IValueConverter)(Resources.TryGetValue("StringNullOrEmptyBoolConverter", out var localConverter)
                    ? localConverter
                    : Application.Current.Resources["StringNullOrEmptyBoolConverter"]);
                icon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IconUrl", converter: converter));
                grid.Children.Add(icon);

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    MaxLines = 3
                };
                // The star column takes what the auto column leaves, e.g. 150 − 50 = 100 when the
                // icon shows.
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
                nameLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
                grid.Children.Add(nameLabel);

                frame.Content = grid;
                return frame;
            });
        }
    }
}
