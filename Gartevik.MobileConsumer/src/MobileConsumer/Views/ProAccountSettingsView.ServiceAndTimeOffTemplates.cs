/*
 * Builds two list row templates for this page: one for booking items and one for time-off entries.
 * Each factory returns a DataTemplate whose lambda builds a two-column Grid with a fixed 40-unit
 * left column and a star column for text. A tap on a row runs a command on the page's
 * BindingContext and passes the tapped item as the parameter.
 */
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class ProAccountSettingsView : ContentPageBase
    {
        private DataTemplate CreateBookingItemTemplate()
        {
            // The lambda runs once for each row, so every row gets its own grid, recognizer and
            // labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 40 },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var tap = new TapGestureRecognizer();
                // The row's BindingContext is the item, so the source is set to the page to reach
                // CommandBookingItemTapped; if the page's context lacks that command, taps do
                // nothing.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandBookingItemTapped", source: this));
                // The "." path binds to the whole item, so the command receives the tapped booking
                // object.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                // No column is set, so the avatar goes in column 0, and its 40 size matches that
                // column's width.
                var avatar = new AvatarView();
                avatar.SetBinding(AvatarView.TextProperty, new Binding("Name", converter: TextToInitialConverter));
                avatar.SetBinding(AvatarView.SourceProperty, new Binding("IconUrl"));
                avatar.Size = 40;
                avatar.HorizontalOptions = LayoutOptions.Center;
                avatar.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(avatar);

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0
                };
                Grid.SetColumn(stack, 1);

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                stack.Children.Add(nameLabel);

                grid.Children.Add(stack);
                return grid;
            });
        }

        private DataTemplate CreateTimeOffTemplate()
        {
            return new DataTemplate(() =>
            {
                // Column 0 stays empty here, so the title and dates start at the same 40-unit
                // offset as booking names.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 40 },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var tap = new TapGestureRecognizer();
                // Uses the same page-sourced routing as the booking row, but to
                // CommandTimeOffTapped.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandTimeOffTapped", source: this));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0
                };
                Grid.SetColumn(stack, 1);

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                stack.Children.Add(titleLabel);

                var datesLabel = new Label { FontAttributes = FontAttributes.Italic };
                // A dynamic resource lookup, so the font size follows later changes to
                // "LittleSize".
                datesLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
                datesLabel.SetBinding(Label.TextProperty, new Binding("DisplayTimeOffDates"));
                stack.Children.Add(datesLabel);

                grid.Children.Add(stack);
                return grid;
            });
        }
    }
}
