/*
 * Builds the on-screen layout for one comment row of the article detail page in code, plus a
 * helper that looks up static resources. LoadDataTemplate nests grids: a header with the author
 * and the formatted creation date, then the comment text beside a delete icon shown only when
 * IsSelfComment is true. Item bindings resolve against the comment, but the delete command comes
 * from the page's binding context through the element named "articleDetailView".
 * FindStaticResource serves the converter and style lookups.
 */
namespace Gartevik.MobileConsumer.Views
{
    using Gartevik.Core.Base;
    using Xamarin.Forms;

    public partial class ArticleDetailView : ContentPageBase
    {
        /// <summary>
        /// Builds a new element tree on each call. The bindings set no source, so they follow
        /// whatever binding context the tree receives.
        /// </summary>
        private object LoadDataTemplate()
        {
            var root = new Grid();
            // A dynamic resource, so the padding follows later changes to the "PaddingAllMargins"
            // entry.
            root.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "PaddingAllMargins");

            // Row 0 holds the header across both columns. Row 1 puts the text in the star column
            // and the delete icon in the auto-width column.
            var content = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                },
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };

            var header = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };
            // Spanning both columns keeps the header from being narrowed to the icon column's
            // width.
            Grid.SetColumnSpan(header, 2);

            var authorLabel = new Label();
            Grid.SetRow(authorLabel, 0);
            authorLabel.SetBinding(Label.TextProperty, "CreatedBy_Name");
            authorLabel.FontAttributes = FontAttributes.Italic;
            authorLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
            header.Children.Add(authorLabel);

            var dateLabel = new Label();
            Grid.SetColumn(dateLabel, 1);
            // If the converter key is missing, the cast yields null and the date is shown without
            // conversion.
            dateLabel.SetBinding(Label.TextProperty, new Binding("CreatedDate", converter: (IValueConverter)FindStaticResource("EventsDateTimeOffsetConverter")));
            dateLabel.FontAttributes = FontAttributes.Italic;
            dateLabel.HorizontalOptions = LayoutOptions.End;
            dateLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
            header.Children.Add(dateLabel);

            content.Children.Add(header);

            var textLabel = new Label();
            Grid.SetRow(textLabel, 1);
            textLabel.SetBinding(Label.TextProperty, "Text");
            content.Children.Add(textLabel);

            var deleteLabel = new Label();
            Grid.SetRow(deleteLabel, 1);
            Grid.SetColumn(deleteLabel, 1);
            deleteLabel.HorizontalOptions = LayoutOptions.End;
            deleteLabel.Style = (Style)FindStaticResource("FontIconLabel");
            deleteLabel.Text = "\uDB80\uDDB4";
            deleteLabel.SetDynamicResource(Label.FontSizeProperty, "LargeSize");
            deleteLabel.SetBinding(VisualElement.IsVisibleProperty, "IsSelfComment");

            var deleteTap = new TapGestureRecognizer();
            // The command is read from the page's view model, not the comment item, so every row
            // shares one delete command.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandDeleteComment", source: FindByName("articleDetailView")));
            // "." passes the comment item itself as the command parameter.
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            deleteLabel.GestureRecognizers.Add(deleteTap);

            content.Children.Add(deleteLabel);
            root.Children.Add(content);
            return root;
        }

        private object FindStaticResource(string key)
        {
            // Page resources are checked first, so a page key overrides an application key of the
            // same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Null when neither dictionary holds the key.
            return null;
        }
    }
}
