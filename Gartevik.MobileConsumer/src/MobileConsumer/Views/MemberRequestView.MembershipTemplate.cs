/*
 * Builds the item template for membership entries on the member request page. Each item is a
 * tappable frame holding a two-column grid with a selection icon and the item's Name. Tapping
 * calls the page view model's CommandMembershipTapped with the item itself as the parameter, and
 * the icon shows a glyph only while the item's IsSelected is true.
 */
using Gartevik.Core.Base;
using Gartevik.Core.Resources;
using Gartevik.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberRequestView : ContentPageBase
    {
        private DataTemplate CreateMembershipTemplate()
        {
            var dataTemplate = new DataTemplate(() =>
            {
                var tap = new TapGestureRecognizer();
                // The binding source is the page, so the command is looked up on the page's
                // BindingContext rather than on each item's own context.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandMembershipTapped", source: this));
                // Binding to "." passes the whole bound item as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var iconLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["FontIconLabel"],
                    Text = " ",
                    HorizontalOptions = LayoutOptions.Start, 
                    Triggers = {
                        new DataTrigger(typeof(Label))
                        {
                            // While IsSelected matches "True", the trigger replaces the blank text
                            // with the glyph, and the text reverts to blank when it no longer
                            // matches.
                            Binding = new Binding(nameof(IMemberRequestThumbnail.IsSelected)),
                            Value = "True", 
                            Setters = { new Setter() { Property = Label.TextProperty, Value = "\uDB80\uDD2C" } }
                        }
                    }
                };
                // A dynamic resource lets the icon colour follow the Accent resource if it changes
                // at runtime.
                iconLabel.SetDynamicResource(Label.TextColorProperty, "Accent");

                var label = new Label
                {
                    VerticalOptions = LayoutOptions.Center, 
                    HorizontalTextAlignment = TextAlignment.Start, 
                };
                // Column 1 has star width, so the name fills whatever space the fixed 50-unit icon
                // column leaves.
                Grid.SetColumn(label, 1);
                label.SetBinding(Label.TextProperty, "Name");

                var frame = new Frame()
                {
                    Content = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition {Width = 50},
                            new ColumnDefinition {Width = GridLength.Star }
                        },
                        Children =
                        {
                            iconLabel,
                            label
                        }
                    }, 
                    GestureRecognizers = 
                    {
                        tap
                    }
                };

                // The factory runs for each rendered item, so every item gets its own recognizer
                // and labels.
                return frame;
            });
            return dataTemplate;
        }
    }
}
