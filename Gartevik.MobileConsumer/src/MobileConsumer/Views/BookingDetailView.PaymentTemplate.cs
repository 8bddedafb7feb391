/*
 * Builds a data template that shows one payment as a framed two-by-two grid. The top row holds the
 * created date and the reference, and the bottom row holds the payment method and a
 * currency-and-amount total. Each cell binds to a property of the item the template is applied to,
 * and the date's converter is looked up by resource key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Core.Base;

namespace Gartevik.MobileConsumer.Views
{
	public partial class BookingDetailView : ContentPageBase
	{
		private DataTemplate CreatePaymentTemplate ()
		{
			// The factory runs each time the template creates content, so no label or grid is
			// shared between items.
			return new DataTemplate(() =>
			{
				// The star column takes the remaining width, and the auto column sizes itself to
				// the right-aligned reference and amount.
				var grid = new Grid
				{
					RowSpacing = 0,
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
					},
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					}
				};

				var dateLabel = new Label();
				Grid.SetRow(dateLabel, 0);
				Grid.SetColumn(dateLabel, 0);
				// A dynamic resource keeps the font size following "TinySize" if that resource
				// changes later.
				dateLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
				dateLabel.SetBinding(Label.TextProperty, new Binding("CreatedDate", converter: FindConverter("DateTimeOffsetConverter")));
				grid.Children.Add(dateLabel);

				var referenceLabel = new Label
				{
					HorizontalTextAlignment = TextAlignment.End,
					HorizontalOptions = LayoutOptions.End
				};
				Grid.SetRow(referenceLabel, 0);
				Grid.SetColumn(referenceLabel, 1);
				referenceLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
				referenceLabel.SetBinding(Label.TextProperty, new Binding("Reference"));
				grid.Children.Add(referenceLabel);

				var methodLabel = new Label();
				Grid.SetRow(methodLabel, 1);
				Grid.SetColumn(methodLabel, 0);
				methodLabel.SetBinding(Label.TextProperty, new Binding("PaymentMethod_Description"));
				grid.Children.Add(methodLabel);

				var currencySpan = new Span();
				currencySpan.SetBinding(Span.TextProperty, new Binding("Currency_Symbol"));
				var amountSpan = new Span();
				// "{0:N2}" adds digit grouping and two decimals, so in an en-US culture 1234.5
				// shows as 1,234.50.
				amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", stringFormat: "{0:N2}"));

				// The symbol, a literal space and the formatted amount are joined in one label so
				// they render as one bold right-aligned string.
				var formattedAmount = new FormattedString();
				formattedAmount.Spans.Add(currencySpan);
				formattedAmount.Spans.Add(new Span { Text = " " });
				formattedAmount.Spans.Add(amountSpan);

				var amountLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalTextAlignment = TextAlignment.End,
					HorizontalOptions = LayoutOptions.End,
					FormattedText = formattedAmount
				};
				Grid.SetRow(amountLabel, 1);
				Grid.SetColumn(amountLabel, 1);
				grid.Children.Add(amountLabel);

				return new Frame { Content = grid };
			});
		}

		/// <summary>
		/// Page resources are searched before application resources, so a page key shadows an
		/// application key. The method returns null if neither has the key or if the value found is
		/// not an IValueConverter.
		/// </summary>
		private IValueConverter FindConverter (string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value as IValueConverter;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			return null;
		}
	}
}
