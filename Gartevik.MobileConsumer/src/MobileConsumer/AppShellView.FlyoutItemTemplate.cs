/*
 * Builds the DataTemplate that draws each flyout entry of the shell: a two-column grid holding a
 * font-glyph icon bound to the item's Icon and a bold label bound to its Title. The factory lambda
 * runs once for each rendered item, so every entry gets its own grid, image source and visual
 * states. Colors and the font family come from dynamic resources, so they follow resource changes
 * at runtime.
 */
using Gartevik.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer
{
    public partial class AppShellView : BaseShell
    {
        private static DataTemplate CreateFlyoutItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                // Xamarin.Forms switches to the states named Normal and Selected in the
                // CommonStates group when an item's selection changes. Normal has no setters, so a
                // deselected item goes back to its default background.
                VisualStateManager.SetVisualStateGroups(grid, new VisualStateGroupList
                {
                    new VisualStateGroup
                    {
                        Name = "CommonStates",
                        States =
                        {
                            new VisualState { Name = "Normal" },
                            new VisualState
                            {
                                Name = "Selected",
                                Setters =
                                {
                                    new Setter
                                    {
                                        Property = VisualElement.BackgroundColorProperty,
                                        Value = new DynamicResource("Accent")
                                    }
                                }
                            }
                        }
                    }
                });

                // The star weights 0.2 and 0.8 split the width one to four. For example, 250 units
                // give 50 to the icon and 200 to the title.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });

                // Size sets how large the glyph is drawn, while the Image's HeightRequest of 30
                // limits the height it takes up in the row.
                var iconSource = new FontImageSource { Size = 44d };
                iconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
                // The path "Icon" is resolved against each item's binding context, so the glyph
                // differs per entry.
                iconSource.SetBinding(FontImageSource.GlyphProperty, "Icon");
                iconSource.SetDynamicResource(FontImageSource.ColorProperty, "LabelColorInverted");

                var icon = new Image
                {
                    Margin = new Thickness(5d),
                    HeightRequest = 30d,
                    Source = iconSource
                };
                grid.Children.Add(icon);

                var title = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                // The icon stays in the default column 0, and the title goes to column 1.
                Grid.SetColumn(title, 1);
                title.SetBinding(Label.TextProperty, "Title");
                title.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
                grid.Children.Add(title);

                return grid;
            });
        }
    }
}
