/*
 * Builds in code the view for each age-group item: a tappable frame holding a check icon and the
 * item's name, with both bound to the item. A tap runs the command found on the BindingContext of
 * memberRequestView and passes the tapped item as its parameter. FindStyle looks up a style in the
 * page's own resources first and then in the application's.
 */
using Gartevik.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class MemberRequestView : ContentPageBase
    {
        private object LoadDataTemplate()
        {
            var frame = new Frame();
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");

            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandAgeGroupTapped", source: memberRequestView));
            // The "." path binds to the item itself, so the command receives the whole item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            frame.GestureRecognizers.Add(tapGesture);

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var checkLabel = new Label
            {
                Style = FindStyle("FontIconLabel"),
                Text = "\uDB80\uDD2C",
                TextColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start
            };
            var selectedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSelected"),
                Value = "True"
            };
            // When IsSelected matches, the icon takes the Accent color through a dynamic resource,
            // so a theme change also updates it.
            selectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("Accent") });
            checkLabel.Triggers.Add(selectedTrigger);
            grid.Children.Add(checkLabel);

            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            grid.Children.Add(nameLabel);

            frame.Content = grid;
            return frame;
        }

        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Style)value;
            }

            // This fallback uses the indexer, not TryGetValue, so a key missing at both levels is
            // not handled here.
            return (Style)Application.Current.Resources[key];
        }
    }
}
