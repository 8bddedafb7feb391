/*
 * Builds the visual tree for one upcoming-booking card in code and returns it as the template
 * root. The card is a fixed 160 by 90 grid, and tapping it runs the page view model's
 * CommandBookingSelected with the booking item as the parameter. Inside a shadowed frame, an image
 * fills all four rows. Semi-transparent bands sit over it: the date at the top, the name and
 * outlet near the bottom, and a not-paid banner in the last row. Named elements and resources are
 * found by walking parentValues, and resources fall back to the application's resources.
 */
using System.Linq;
using Gartevik.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
	public partial class HomeView : global::Gartevik.Core.Base.ContentPageBase
	{
		private sealed partial class UpcomingBookingTemplateLoader
		{
			internal object LoadDataTemplate()
			{
				// The page is looked up by name so that some bindings can reach the page's
				// BindingContext instead of the booking item each card is bound to.
				var homeView = FindByName("homeView");

				var cardGrid = new Grid
				{
					WidthRequest = 160.0,
					HeightRequest = 90.0
				};
				var tapGestureRecognizer = new TapGestureRecognizer();
				// The command comes from the page's view model through homeView, while the
				// parameter binding "." passes the card's own BindingContext, the booking item.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandBookingSelected", source: homeView));
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				cardGrid.GestureRecognizers.Add(tapGestureRecognizer);

				var frame = new Frame
				{
					Style = (Style)FindResource("FrameShadow"),
					Padding = new Thickness(0.0)
				};

				// The star row takes all height the Auto rows leave, which pushes the name band
				// and the not-paid banner to the bottom of the card.
				var contentGrid = new Grid
				{
					RowSpacing = 0.0,
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Star },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					}
				};

				var iconImage = new Image();
				Grid.SetRow(iconImage, 0);
				// Spanning all four rows makes the image the card background; because it is added
				// first, the bands added later draw over it.
				Grid.SetRowSpan(iconImage, 4);
				iconImage.SetBinding(Image.SourceProperty, new Binding("BookingItem_IconUrl"));
				iconImage.Aspect = Aspect.AspectFill;
				contentGrid.Children.Add(iconImage);

				var dateGrid = new Grid();
				Grid.SetRow(dateGrid, 0);
				dateGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryDark_SemiTransparent");

				var dateLabel = new Label();
				Grid.SetRow(dateLabel, 0);
				dateLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
				// StartAt is shown through the converter resource, and the text is limited to one
				// line.
				dateLabel.SetBinding(Label.TextProperty, new Binding("StartAt", converter: (IValueConverter)FindResource("EventsDateTimeOffsetConverter")));
				dateLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
				dateLabel.HorizontalOptions = LayoutOptions.Center;
				dateLabel.MaxLines = 1;
				dateGrid.Children.Add(dateLabel);
				contentGrid.Children.Add(dateGrid);

				var nameGrid = new Grid
				{
					RowSpacing = 0.0,
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					}
				};
				// Row 2 is the Auto row just below the star row, so the name band sits above the
				// banner row.
				Grid.SetRow(nameGrid, 2);
				nameGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryDark_SemiTransparent");
				nameGrid.Padding = new Thickness(15.0, 0.0);

				var nameLabel = new Label();
				Grid.SetRow(nameLabel, 0);
				nameLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				nameLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
				nameLabel.FontAttributes = FontAttributes.Bold;
				nameLabel.HorizontalOptions = LayoutOptions.Center;
				nameLabel.MaxLines = 1;
				nameGrid.Children.Add(nameLabel);

				var outletLabel = new Label();
				Grid.SetRow(outletLabel, 1);
				outletLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
				outletLabel.SetBinding(Label.TextProperty, new Binding("TenantOutlet_Name"));
				outletLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
				outletLabel.HorizontalOptions = LayoutOptions.Center;
				outletLabel.MaxLines = 1;
				outletLabel.IsVisible = false;
				// The DataTrigger compares against the string "True", so the label shows only when
				// IsGartevikApp converts to that text; otherwise it keeps IsVisible false.
				var outletTrigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("BindingContext.IsGartevikApp", source: homeView),
					Value = "True"
				};
				outletTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				outletLabel.Triggers.Add(outletTrigger);
				nameGrid.Children.Add(outletLabel);
				contentGrid.Children.Add(nameGrid);

				var notPaidGrid = new Grid();
				Grid.SetRow(notPaidGrid, 3);
				notPaidGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "ErrorColor");
				// The banner stays hidden unless its trigger fires, which happens only when
				// SystemBookingStatusID converts to the text "6".
				notPaidGrid.IsVisible = false;
				var notPaidTrigger = new DataTrigger(typeof(Grid))
				{
					Binding = new Binding("SystemBookingStatusID"),
					Value = "6"
				};
				notPaidTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				notPaidGrid.Triggers.Add(notPaidTrigger);

				var notPaidLabel = new Label
				{
					Text = (string)((IMarkupExtension)new TranslateExtension { Text = "LBL_NOTPAID" }).ProvideValue(null)
				};
				notPaidLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
				notPaidLabel.FontAttributes = FontAttributes.Bold;
				notPaidLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
				notPaidLabel.HorizontalOptions = LayoutOptions.Center;
				notPaidLabel.HorizontalTextAlignment = TextAlignment.Center;
				notPaidLabel.MaxLines = 1;
				notPaidGrid.Children.Add(notPaidLabel);
				contentGrid.Children.Add(notPaidGrid);

				frame.Content = contentGrid;
				cardGrid.Children.Add(frame);
				return cardGrid;
			}

			private object FindByName(string name)
			{
				// Each Element in parentValues is searched in order, and the first non-null match
				// wins; null means no parent knew the name.
				foreach (var element in parentValues.OfType<Element>())
				{
					var found = element.FindByName<object>(name);
					if (found != null)
						return found;
				}
				return null;
			}

			private object FindResource(string key)
			{
				// For each parent in order, a VisualElement's own Resources and a bare
				// ResourceDictionary are checked, and the first hit is returned.
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
						return elementValue;
					if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
						return dictionaryValue;
				}
				object applicationValue = null;
				// With no current application or no resources, applicationValue stays null, so
				// callers' casts yield null.
				Application.Current?.Resources?.TryGetValue(key, out applicationValue);
				return applicationValue;
			}
		}
	}
}
