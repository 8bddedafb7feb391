/*
 * Builds in code the view for one calendar slot row and reloads the page's data when the page
 * appears. CreateBookingSlotView lays out a 40-unit row: a 50-unit time column with a separator
 * line and a start-time label, beside a tappable coloured frame showing the slot text. All its
 * bindings read the item set as the row's binding context, except the tap command, which is read
 * from the page's own context. GetStaticResource supplies the converter, margins and selected
 * colour, looking in page resources before application resources.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class HomeBackendView : Gartevik.Core.Base.ContentPageBase
    {
        private async void OnAppearing(object sender, EventArgs e)
        {
            // Waits 400 ms before reloading. Because of ConfigureAwait(false), the continuation
            // may run on a thread-pool thread.
            await Task.Delay(TimeSpan.FromMilliseconds(400)).ConfigureAwait(false);

            await this.RefreshPageDataAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reloads the current outlet and its calendar through the view model.
        /// </summary>
        private Task RefreshPageDataAsync()
        {
            // If the view model is null, nothing is reloaded. Either way the task returned is
            // already completed.
            _homeBackendViewModel?.InitializeViewModel(_homeBackendViewModel.CurrentTenantOutlet);
            return Task.CompletedTask;
        }

        private Grid CreateBookingSlotView()
        {
            // Column 0 has a fixed width of 50 for the time. Column 1 takes all remaining width
            // for the slot frame.
            var slotGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) }
                },
                ColumnSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                RowSpacing = 0,
                HeightRequest = 40
            };

            var timeGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0
            };
            Grid.SetColumn(timeGrid, 0);

            // No row is set, so the separator sits in row 0 above the start-time label in row 1.
            var timeSeparator = new BoxView { HeightRequest = 1 };
            timeSeparator.SetDynamicResource(BoxView.ColorProperty, "PrimaryDark");
            timeGrid.Children.Add(timeSeparator);

            var startTimeLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(startTimeLabel, 1);
            // If "TimeSpanConverter" is not found in either resource dictionary, the cast yields
            // null and StartTime is bound without a converter.
            startTimeLabel.SetBinding(Label.TextProperty, new Binding("StartTime", converter: this.GetStaticResource("TimeSpanConverter") as IValueConverter));
            startTimeLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
            // The margin is applied only when the resource exists and is a Thickness. Otherwise
            // the label keeps its default margin.
            if (this.GetStaticResource("PaddingHorizontalMargins") is Thickness horizontalMargins)
            {
                startTimeLabel.Margin = horizontalMargins;
            }

            timeGrid.Children.Add(startTimeLabel);
            slotGrid.Children.Add(timeGrid);

            var slotFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 0
            };
            Grid.SetColumn(slotFrame, 1);
            slotFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor"));

            var slotTapped = new TapGestureRecognizer();
            // The command comes from the page's BindingContext, because the frame's own context is
            // the slot item.
            slotTapped.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandBookingSlotTapped", source: this));
            // The "." path passes the slot item itself as the command parameter.
            slotTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            slotFrame.GestureRecognizers.Add(slotTapped);

            var contentGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            var slotSeparator = new BoxView { HeightRequest = 1 };
            slotSeparator.SetDynamicResource(BoxView.ColorProperty, "PrimaryDark");

            // While IsSelected matches "True", the setter replaces the PrimaryDark separator
            // colour with "CalendarSlotSelectedColor". When it stops matching, the
            // dynamic-resource colour applies again.
            var selectedTrigger = new DataTrigger(typeof(BoxView))
            {
                Binding = new Binding("IsSelected"),
                Value = "True"
            };
            selectedTrigger.Setters.Add(new Setter
            {
                Property = BoxView.ColorProperty,
                Value = this.GetStaticResource("CalendarSlotSelectedColor")
            });
            slotSeparator.Triggers.Add(selectedTrigger);
            contentGrid.Children.Add(slotSeparator);

            var slotTextLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                MaxLines = 1,
                Margin = new Thickness(10, 0)
            };
            Grid.SetRow(slotTextLabel, 0);
            // The label spans both rows, so it is centred over the whole frame height rather than
            // only below the separator.
            Grid.SetRowSpan(slotTextLabel, 2);
            slotTextLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
            slotTextLabel.SetBinding(Label.TextProperty, new Binding("Text"));
            contentGrid.Children.Add(slotTextLabel);

            slotFrame.Content = contentGrid;
            slotGrid.Children.Add(slotFrame);

            return slotGrid;
        }

        /// <summary>
        /// Returns the value from the page's Resources if present, otherwise from the
        /// application's. Returns null when neither dictionary exists or holds the key.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            var applicationResources = Application.Current?.Resources;
            return applicationResources != null && applicationResources.TryGetValue(key, out value) ? value : null;
        }
    }
}
