/*
 * Builds the item template for a community tile in code: a 120-unit-tall grid a third of a flex
 * row wide, holding a shadowed frame with the item's Name centred. Tapping the tile runs the
 * command on the binding context of the element named "homeView" and passes it the tapped item.
 * Names and static resources are searched in parentValues order, then in the application's
 * resources.
 */
using Gartevik.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Gartevik.MobileConsumer.Views
{
		public partial class HomeView : ContentPageBase
		{
			private sealed partial class CommunityTemplateLoader
			{
				internal object LoadDataTemplate()
				{
				var tileGrid = new Grid();
					NameScope.SetNameScope(tileGrid, new NameScope());
				tileGrid.HeightRequest = 120d;
				// A percentage basis gives each tile a third of the row, so three tiles fit
				// across.
				FlexLayout.SetBasis(tileGrid, (FlexBasis)new FlexBasis.FlexBasisTypeConverter().ConvertFromInvariantString("33.33%"));
				var tapGesture = new TapGestureRecognizer();
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandCommunitySelected", source: ResolveReference("homeView")));
				// The "." path binds the whole item, not one of its properties.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				tileGrid.GestureRecognizers.Add(tapGesture);
				var frame = new Frame();
				frame.Style = ResolveStaticResource("FrameShadow") as Style;
				// A dynamic resource updates when "Accent" changes, unlike the style at 23, which
				// is resolved once.
				frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");
				var nameLabel = new Label();
				nameLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
				nameLabel.HorizontalTextAlignment = TextAlignment.Center;
				nameLabel.VerticalTextAlignment = TextAlignment.Center;
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				frame.Content = nameLabel;
				tileGrid.Children.Add(frame);
					  return tileGrid;
				}

				private object ResolveReference(string name)
				{
					foreach (var value in parentValues)
					{
						if (value is BindableObject bindable)
						{
							// Elements with no name scope are skipped, and the first match wins.
							var found = NameScope.GetNameScope(bindable)?.FindByName(name);
							if (found != null)
								return found;
						}
					}
					return null;
				}

				private object ResolveStaticResource(string key)
				{
					foreach (var value in parentValues)
					{
						if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
							return resource;
					}
					var application = Application.Current;
					if (application?.Resources != null && application.Resources.TryGetValue(key, out var applicationResource))
						return applicationResource;
					// A key found nowhere gives null, so the style at 23 stays null.
					return null;
				}
			}
		}
}
