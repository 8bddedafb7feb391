/*
 * Builds, in code, a row template for contact items: a two-column grid with an initials avatar
 * beside the name and an italic modified-date label. Converters are fetched by key through a
 * lookup that checks page resources before application resources.
 */
using System.Drawing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Core.Base;

namespace Gartevik.MobileConsumer.Views;

public partial class EventView : ContentPageBase
{
  private void __InitComponentRuntime()
  {
    // Loads the page's XAML, which declares any page-level Resources that FindResource searches
    // first.
    this.LoadFromXaml(typeof(EventView));
  }

  private DataTemplate CreateContactTemplate()
  {
    // The factory runs for each created row, so resource lookups happen then, not when the
    // template is built.
    return new DataTemplate(() =>
    {
      var grid = new Grid
      {
        ColumnDefinitions =
        {
          new ColumnDefinition { Width = new GridLength(40) },
          new ColumnDefinition { Width = GridLength.Star }
        }
      };

      var avatar = new AvatarView
      {
        Size = 40d,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center
      };
      // A missing converter key yields null, so the avatar binds the raw name.
      avatar.SetBinding(AvatarView.TextProperty,
        new Binding("ContactName", converter: FindResource("TextToInitialConverter") as IValueConverter));
      grid.Children.Add(avatar);

      var details = new StackLayout
      {
        Spacing = 0d,
        VerticalOptions = LayoutOptions.Center
      };
      Grid.SetColumn(details, 1);

      var nameLabel = new Label();
      nameLabel.SetBinding(Label.TextProperty, new Binding("ContactName"));
      details.Children.Add(nameLabel);

      var dateLabel = new Label
      {
        FontAttributes = FontAttributes.Italic
      };
      dateLabel.SetBinding(Label.TextProperty,
        new Binding("LastModifiedDate", converter: FindResource("EventsDateTimeOffsetConverter") as IValueConverter));
      // A dynamic resource keeps the size in step with later changes to TinySize.
      dateLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
      details.Children.Add(dateLabel);

      grid.Children.Add(details);
      return grid;
    });
  }

  private object FindResource(string key)
  {
    if (Resources != null && Resources.TryGetValue(key, out var value))
      return value;
    if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
      return value;
    // Null when neither dictionary has the key.
    return null;
  }
}
