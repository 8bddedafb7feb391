/*
 * Builds the article page entirely in code: a header image, a scrolling card with text and a media
 * gallery, a like and comment bar, and a comments panel laid over every row. The name scope entry
 * "articleDetailView" and the converters in page Resources must exist before comment rows are
 * built, because the comment template looks up both. Data and commands come from the auto-wired
 * view model.
 */
using System;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Gartevik.Controls;
using Gartevik.Controls.Converters;
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views;
using Xamanimation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Gartevik.MobileConsumer.Views
{
    [XamlFilePath("Views\\ArticleDetailView.xaml")]
    public partial class ArticleDetailView : ContentPageBase
    {
        private ArticleDetailView articleDetailView;
        private ScrollView scrollView;
        /// <summary>
        /// Binding source for the header image's vertical offset, so it must be the same instance
        /// added to scrollView's behaviors.
        /// </summary>
        private ScrollViewScrollBehavior Scroll;
        private CustomPancakeView pckComments;

        private static object AppResource(string key)
        {
            // Throws if the key is absent from the app resources.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds the whole page in code. Scroll is created before the header image, whose binding
        /// uses it as source. The comments panel starts 1000 units down, below the screen.
        /// </summary>
        private void InitializeComponent()
        {
            articleDetailView = this;
            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("articleDetailView", this);
            StyleId = "articleDetailView";
            scrollView = new ScrollView { StyleId = "scrollView" };
            Scroll = new ScrollViewScrollBehavior();
            pckComments = new CustomPancakeView { StyleId = "pckComments" };

            var eventsDateTimeOffsetConverter = new EventsDateTimeOffsetConverter();
            var countToBoolConverter = new CountToBoolConverter();
            var scrollValueConverter = new ScrollValueConverter();
            Resources = new ResourceDictionary
            {
                { "EventsDateTimeOffsetConverter", eventsDateTimeOffsetConverter },
                { "CountToBoolConverter", countToBoolConverter },
                { "ScrollValueConverter", scrollValueConverter }
            };
            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            var rootGrid = new Grid();
            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 300 },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            mainGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            // Header image with a fading gradient
            var headerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRowSpan(headerGrid, 2);
            headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            var headerImage = new CustomImage { Aspect = Aspect.AspectFill };
            Grid.SetRow(headerImage, 0);
            Grid.SetRowSpan(headerImage, 2);
            headerImage.SetBinding(CachedImage.SourceProperty, new Binding("Article.ThumbnailURL"));
            headerImage.SetBinding(VisualElement.TranslationYProperty,
                new Binding("RelativeScrollY", converter: scrollValueConverter, converterParameter: "-5;0;10;false;0", source: Scroll));
            headerGrid.Children.Add(headerImage);

            var topStop = new GradientStop { Offset = 0f };
            topStop.SetDynamicResource(GradientStop.ColorProperty, "PageBackgroundColor");
            var gradient = new LinearGradientBrush { EndPoint = new Point(0, 1) };
            gradient.GradientStops.Add(topStop);
            gradient.GradientStops.Add(new GradientStop { Color = Color.Transparent, Offset = 0.2f });
            var gradientGrid = new Grid { BackgroundColor = Color.Transparent, Background = gradient };
            Grid.SetRow(gradientGrid, 0);
            Grid.SetRowSpan(gradientGrid, 2);
            headerGrid.Children.Add(gradientGrid);
            mainGrid.Children.Add(headerGrid);

            var backButton = new Button
            {
                Style = (Style)AppResource("PageBackButtonStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(backButton, 0);
            mainGrid.Children.Add(backButton);

            // Scrolling article content
            Grid.SetRow(scrollView, 1);
            Grid.SetRowSpan(scrollView, 2);
            scrollView.Padding = new Thickness(0, 0, 0, 0);
            scrollView.Behaviors.Add(Scroll);

            var contentGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 150 },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            var cardView = new CustomPancakeView { CornerRadius = new CornerRadius(20, 20, 0, 0) };
            Grid.SetRow(cardView, 1);
            var cardGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var handle = new BoxView
            {
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                Margin = new Thickness(0, 5)
            };
            handle.SetDynamicResource(BoxView.ColorProperty, "LabelColor");
            cardGrid.Children.Add(handle);

            var detailsStack = new StackLayout();
            Grid.SetRow(detailsStack, 1);
            detailsStack.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "PaddingHorizontalMargins");

            var titleLabel = new Label
            {
                Style = (Style)AppResource("PageTitleLabelStyle"),
                Margin = new Thickness(0)
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Article.Title"));
            titleLabel.SetDynamicResource(Label.PaddingProperty, "PaddingVerticalMargins");
            detailsStack.Children.Add(titleLabel);

            var shortContentLabel = new Label();
            shortContentLabel.SetBinding(Label.TextProperty, new Binding("Article.ShortContent"));
            detailsStack.Children.Add(shortContentLabel);

            var publishDateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Italic
            };
            publishDateLabel.SetBinding(Label.TextProperty, new Binding("Article.PublishDateTime", converter: eventsDateTimeOffsetConverter));
            detailsStack.Children.Add(publishDateLabel);

            var contentLabel = new Label();
            contentLabel.SetBinding(Label.TextProperty, new Binding("Article.Content"));
            detailsStack.Children.Add(contentLabel);

            // Media gallery
            var mediaGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                IsVisible = false
            };
            var mediaGridTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("Article.ArticleMedias", converter: countToBoolConverter),
                Value = "True"
            };
            mediaGridTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            mediaGrid.Triggers.Add(mediaGridTrigger);

            var mediaImage = new CustomImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 300,
                Margin = new Thickness(0, 20, 0, 0)
            };
            mediaImage.SetBinding(CachedImage.SourceProperty, new Binding("Article.ThumbnailURL"));
            var mediaImageTrigger = new DataTrigger(typeof(CustomImage))
            {
                Binding = new Binding("Article.ArticleMedias", converter: countToBoolConverter, converterParameter: "1"),
                Value = "True"
            };
            mediaImageTrigger.Setters.Add(new Setter { Property = CachedImage.SourceProperty, Value = new Binding("SelectedArticleMedia.MediaURL") });
            mediaImage.Triggers.Add(mediaImageTrigger);
            mediaGrid.Children.Add(mediaImage);

            var mediaCollection = new CollectionView
            {
                HeightRequest = 120,
                SelectionMode = SelectionMode.Single,
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 5 }
            };
            Grid.SetRow(mediaCollection, 1);
            mediaCollection.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Article.ArticleMedias"));
            mediaCollection.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("SelectedArticleMedia", BindingMode.TwoWay));
            mediaCollection.SetBinding(VisualElement.IsVisibleProperty, new Binding("Article.ArticleMedias", converter: countToBoolConverter, converterParameter: "1"));
            var mediaItemTemplate = new MediaItemTemplate
            {
                parentValues = new object[] { null, mediaCollection, mediaGrid, detailsStack, cardGrid, cardView, contentGrid, scrollView, mainGrid, rootGrid, this },
                root = this
            };
            var mediaTemplate = new DataTemplate(mediaItemTemplate.LoadDataTemplate);
            mediaItemTemplate.parentValues[0] = mediaTemplate;
            mediaCollection.ItemTemplate = mediaTemplate;
            mediaGrid.Children.Add(mediaCollection);

            detailsStack.Children.Add(mediaGrid);
            cardGrid.Children.Add(detailsStack);
            cardView.Content = cardGrid;
            contentGrid.Children.Add(cardView);
            scrollView.Content = contentGrid;
            mainGrid.Children.Add(scrollView);

            // Like and comment bar
            var actionsGrid = new Grid();
            Grid.SetRow(actionsGrid, 3);
            actionsGrid.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "PaddingAllMargins");
            actionsGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryDark");

            var likeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(likeStack, 0);
            var likeTap = new TapGestureRecognizer();
            likeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandLike"));
            likeStack.GestureRecognizers.Add(likeTap);

            var likeIcon = new Label
            {
                Style = (Style)AppResource("FontIconLabel"),
                Text = "\uDB81\uDD14",
                VerticalOptions = LayoutOptions.Center
            };
            likeIcon.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
            var likedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Article.IsSelfLiked"),
                Value = "True"
            };
            likedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("Accent") });
            likedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uDB81\uDD13" });
            likeIcon.Triggers.Add(likedTrigger);
            likeStack.Children.Add(likeIcon);

            var likeCountLabel = new Label { VerticalOptions = LayoutOptions.Center };
            likeCountLabel.SetBinding(Label.TextProperty, new Binding("Article.TotalLikes", stringFormat: "{0:N0}"));
            likeCountLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
            likeStack.Children.Add(likeCountLabel);
            actionsGrid.Children.Add(likeStack);

            var commentsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(commentsStack, 1);
            var commentsTap = new TapGestureRecognizer();
            commentsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandShowHideComments"));
            commentsStack.GestureRecognizers.Add(commentsTap);

            var commentIcon = new Label
            {
                Style = (Style)AppResource("FontIconLabel"),
                Text = "\uDB80\uDD82",
                VerticalOptions = LayoutOptions.Center
            };
            commentIcon.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
            commentsStack.Children.Add(commentIcon);

            var commentCountLabel = new Label { VerticalOptions = LayoutOptions.Center };
            commentCountLabel.SetBinding(Label.TextProperty, new Binding("Article.TotalComments", stringFormat: "{0:N0}"));
            commentCountLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
            commentsStack.Children.Add(commentCountLabel);
            actionsGrid.Children.Add(commentsStack);
            mainGrid.Children.Add(actionsGrid);

            // Comments panel
            Grid.SetRow(pckComments, 0);
            Grid.SetRowSpan(pckComments, 4);
            pckComments.CornerRadius = new CornerRadius(20, 20, 0, 0);
            pckComments.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
            pckComments.TranslationY = 1000;

            var commentsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var commentsHeaderGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Margin = (Thickness)AppResource("PaddingAllMargins")
            };
            Grid.SetRow(commentsHeaderGrid, 0);

            var commentsTitleLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "Comments" }.ProvideValue(null),
                Style = (Style)AppResource("SubTitleLabelStyle")
            };
            commentsTitleLabel.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            commentsHeaderGrid.Children.Add(commentsTitleLabel);

            var closeCommentsLabel = new Label
            {
                Style = (Style)AppResource("FontIconLabel"),
                Text = "\uDB80\uDD56",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(closeCommentsLabel, 1);
            closeCommentsLabel.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            var closeCommentsTap = new TapGestureRecognizer();
            closeCommentsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandShowHideComments"));
            closeCommentsLabel.GestureRecognizers.Add(closeCommentsTap);
            commentsHeaderGrid.Children.Add(closeCommentsLabel);
            commentsGrid.Children.Add(commentsHeaderGrid);

            var separator = new BoxView { Style = (Style)AppResource("BoxViewSeparatorStyle") };
            Grid.SetRow(separator, 1);
            separator.SetDynamicResource(BoxView.ColorProperty, "LabelColor");
            commentsGrid.Children.Add(separator);

            var commentsBodyGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(commentsBodyGrid, 2);

            var newCommentGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Padding = (Thickness)AppResource("PaddingHorizontalMargins")
            };

            var commentEntry = new CustomEntry
            {
                Placeholder = (string)new TranslateExtension { Text = "PHL_AddAComment" }.ProvideValue(null)
            };
            commentEntry.SetBinding(Entry.TextProperty, new Binding("NewCommentText", BindingMode.TwoWay));
            newCommentGrid.Children.Add(commentEntry);

            var sendCommentLabel = new Label
            {
                Style = (Style)AppResource("FontIconLabel"),
                Text = "\uDB81\uDC8A",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(sendCommentLabel, 1);
            var sendCommentTap = new TapGestureRecognizer();
            sendCommentTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandSubmitComment"));
            sendCommentLabel.GestureRecognizers.Add(sendCommentTap);
            newCommentGrid.Children.Add(sendCommentLabel);
            commentsBodyGrid.Children.Add(newCommentGrid);

            var commentsCollection = new CollectionView
            {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 0 }
            };
            Grid.SetRow(commentsCollection, 1);
            commentsCollection.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Comments"));
            commentsCollection.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding("CommandLoadMoreComments"));
            commentsCollection.SetBinding(ItemsView.RemainingItemsThresholdProperty, new Binding("RemainingItemsThreshold"));
            var commentItemTemplate = new CommentItemTemplate
            {
                parentValues = new object[] { null, commentsCollection, commentsBodyGrid, commentsGrid, pckComments, mainGrid, rootGrid, this },
                root = this
            };
            var commentTemplate = new DataTemplate(commentItemTemplate.LoadDataTemplate);
            commentItemTemplate.parentValues[0] = commentTemplate;
            commentsCollection.ItemTemplate = commentTemplate;
            commentsBodyGrid.Children.Add(commentsCollection);
            commentsGrid.Children.Add(commentsBodyGrid);

            pckComments.Content = commentsGrid;
            mainGrid.Children.Add(pckComments);

            rootGrid.Children.Add(mainGrid);
            Content = rootGrid;
        }

        /// <summary>
        /// Loads one media thumbnail of the gallery for the template built in InitializeComponent.
        /// </summary>
        private sealed class MediaItemTemplate
        {
            internal object[] parentValues;
            internal ArticleDetailView root;

            internal object LoadDataTemplate() => CreateMediaItemTemplate().CreateContent();
        }

        /// <summary>
        /// Loads one comment row for the template built in InitializeComponent.
        /// </summary>
        private sealed class CommentItemTemplate
        {
            internal object[] parentValues;
            internal ArticleDetailView root;

            /// <summary>
            /// Delegates to the page's comment-row builder, which relies on root's name scope and
            /// resources.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }
    }
}
