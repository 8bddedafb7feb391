using Gartevik.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Gartevik.MobileConsumer.Views
{
		public partial class HomeView : ContentPageBase
		{
			private sealed partial class ak
			{
				/// <summary>
				/// Builds one community tile: a 120-unit-high grid holding an accent-coloured
				/// shadowed frame with the centred name label.
				/// </summary>
				internal object LoadDataTemplate()
				{
				var target1 = new Grid();
					NameScope.SetNameScope(target1, new NameScope());
				target1.HeightRequest = 120d;
				// A basis of 33.33% of the parent flex line gives three tiles per row.
				FlexLayout.SetBasis(target1, (FlexBasis)new FlexBasis.FlexBasisTypeConverter().ConvertFromInvariantString("33.33%"));
				var target2 = new TapGestureRecognizer();
				// The tile's own binding context is the community, so the command is reached
				// through the page named "homeView" instead.
				target2.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandCommunitySelected", source: ResolveReference("homeView")));
				// "." passes the whole tapped community to the command.
				target2.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				target1.GestureRecognizers.Add(target2);
				var target3 = new Frame();
				target3.Style = ResolveStaticResource("FrameShadow") as Style;
				target3.SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");
				var target4 = new Label();
				target4.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
				target4.HorizontalTextAlignment = TextAlignment.Center;
				target4.VerticalTextAlignment = TextAlignment.Center;
				target4.SetBinding(Label.TextProperty, new Binding("Name"));
				target3.Content = target4;
				target1.Children.Add(target3);
					  return target1;
				}

				/// <summary>
				/// Returns the first match walking parentValues in order, or null when no name
				/// scope holds the name.
				/// </summary>
				private object ResolveReference(string name)
				{
					foreach (var value in parentValues)
					{
						if (value is BindableObject bindable)
						{
							var found = NameScope.GetNameScope(bindable)?.FindByName(name);
							if (found != null)
								return found;
						}
					}
					return null;
				}

				/// <summary>
				/// Parent resources win over application resources; null if neither has the key.
				/// </summary>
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
					return null;
				}
			}
		}
}
