/*
 * Builds the row template for a list of membership price options, each shown as a tappable frame
 * with a selection icon, a duration and a price. Tapping a row runs a command on the page's view
 * model and passes that row's item. Every row binds to its own item for IsSelected,
 * DurationInMonth and Price.
 */
using System;

using Gartevik.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
	public partial class MemberRequestView : Gartevik.Core.Base.ContentPageBase
	{
		private DataTemplate CreateMemberPriceTemplate()
		{
			// The factory lambda runs for each created row, so every row gets its own frame,
			// gesture and trigger; bindings without a source resolve against that row's item.
			return new DataTemplate(() =>
			{
				var frame = new Frame();
				frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");

				var tapGesture = new TapGestureRecognizer();
				// Sourcing the binding from the page reaches the page's view model, since the
				// frame's own binding context is the row item.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandPriceTapped", source: this));
				// The "." path passes the whole row item as the command parameter.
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

				var selectedIcon = new Label
				{
					Style = (Style)Application.Current.Resources["FontIconLabel"],
					Text = "\uDB80\uDD2C",
					TextColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.Start
				};
				// The icon always takes its space but stays transparent until the trigger applies
				// the Accent color, so selection never shifts the layout.
				var selectedTrigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("IsSelected"),
					Value = "True"
				};
				selectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("Accent") });
				selectedIcon.Triggers.Add(selectedTrigger);
				grid.Children.Add(selectedIcon);

				var detailsGrid = new Grid { VerticalOptions = LayoutOptions.Center };
				// Column 1 is the star column beside the fixed 50-unit icon column.
				Grid.SetColumn(detailsGrid, 1);

				var durationLabel = new Label
				{
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Center
				};
				var durationSpan = new Span();
				// "{0:N0}" drops decimals and groups digits, so 12 shows as "12".
				durationSpan.SetBinding(Span.TextProperty, new Binding("DurationInMonth", stringFormat: "{0:N0}"));
				var formattedText = new FormattedString();
				formattedText.Spans.Add(durationSpan);
				formattedText.Spans.Add(new Span { Text = " " });
				// The "months" text is translated once when the row is built and is not bound.
				formattedText.Spans.Add(new Span { Text = (string)((IMarkupExtension)new TranslateExtension { Text = "months" }).ProvideValue(null) });
				durationLabel.FormattedText = formattedText;
				detailsGrid.Children.Add(durationLabel);

				var priceLabel = new Label
				{
					HorizontalTextAlignment = TextAlignment.End,
					VerticalTextAlignment = TextAlignment.Center
				};
				Grid.SetColumn(priceLabel, 1);
				priceLabel.SetBinding(Label.TextProperty, new Binding("Price"));
				detailsGrid.Children.Add(priceLabel);

				grid.Children.Add(detailsGrid);
				frame.Content = grid;
				return frame;
			});
		}
	}
}
