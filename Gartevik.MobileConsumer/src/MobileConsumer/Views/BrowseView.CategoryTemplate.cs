/*
 * Builds the item template for category entries: a rounded Frame around a centred label showing
 * the item's Name. Taps on the frame send the item to the page's CommandCategorySelected. While
 * the item's IsSelected matches "True", the frame takes the Accent background and the label takes
 * inverted text colour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
	public partial class BrowseView : Gartevik.Core.Base.ContentPageBase
	{
		private DataTemplate CreateCategoryItemTemplate()
		{
			// The factory runs for each created item, so each frame gets its own recognizer and
			// triggers.
			return new DataTemplate(() =>
			{
				var tapGesture = new TapGestureRecognizer();
				// Source is the page, so the command comes from the page's view model, not from
				// the category item.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandCategorySelected", source: this));
				// The "." path passes the whole category item as the command parameter.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				// The setter applies only while the binding matches Value and is removed when it
				// stops matching.
				var frameSelectedTrigger = new DataTrigger(typeof(Frame))
				{
					Binding = new Binding("IsSelected"),
					Value = "True"
				};
				frameSelectedTrigger.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = new DynamicResource("Accent")
				});

				var nameLabel = new Label
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				nameLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");

				var labelSelectedTrigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("IsSelected"),
					Value = "True"
				};
				labelSelectedTrigger.Setters.Add(new Setter
				{
					Property = Label.TextColorProperty,
					Value = new DynamicResource("LabelColorInverted")
				});
				nameLabel.Triggers.Add(labelSelectedTrigger);

				var categoryFrame = new Frame
				{
					Padding = new Thickness(5),
					MinimumWidthRequest = 40,
					MinimumHeightRequest = 20,
					HeightRequest = 20,
					Margin = new Thickness(5, 0),
					CornerRadius = 20
				};
				categoryFrame.GestureRecognizers.Add(tapGesture);
				categoryFrame.Triggers.Add(frameSelectedTrigger);
				categoryFrame.Content = nameLabel;

				return categoryFrame;
			});
		}
	}
}
