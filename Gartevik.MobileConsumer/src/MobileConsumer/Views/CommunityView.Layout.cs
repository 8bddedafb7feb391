/*
 * Builds the community page in code: a header with a back button and title, then a scroll view.
 * The scroll view stacks a read-only info card, an edit form two-way bound to Community.Name and
 * Description, a member list and a horizontal list of upcoming events. Every binding path resolves
 * against the view model attached through ViewModelLocator. Sections appear or hide through data
 * triggers on ScreenMode and IsAdministrator. Small helpers turn resource keys, translation keys
 * and grid definition strings into objects.
 */
using System;
using Gartevik.Controls;
using Gartevik.Controls.Converters;
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class CommunityView : ContentPageBase
    {
        /// <summary>
        /// Holds the page itself so that member rows, whose BindingContext is a member item, can
        /// bind to commands on the page's view model.
        /// </summary>
        private CommunityView communityView;

        /// <summary>
        /// Resources must be assigned before any template runs, because member rows look up
        /// TextToInitialConverter through GetStaticResource.
        /// </summary>
        private void InitializeComponent()
        {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("communityView", this);
            if (this.StyleId == null)
                this.StyleId = "communityView";
            communityView = this;

            Resources = new ResourceDictionary
            {
                { "TextToInitialConverter", new TextToInitialConverter() }
            };
            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

            var backButton = new Button
            {
                Style = (Style)GetStaticResource("PageBackButtonStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            var titleLabel = new Label
            {
                Style = (Style)GetStaticResource("PageTitleLabelStyle"),
                Text = Translate("PAGE_Community")
            };
            var titleStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            titleStack.Children.Add(backButton);
            titleStack.Children.Add(titleLabel);
            var headerGrid = new Grid { ColumnDefinitions = Columns("*, Auto") };
            Grid.SetRow(headerGrid, 0);
            headerGrid.Children.Add(titleStack);

            var infoIconLabel = new Label
            {
                Style = (Style)GetStaticResource("FontIconLabel"),
                VerticalOptions = LayoutOptions.Center,
                Text = "\uDB83\uDDAB"
            };
            Grid.SetColumn(infoIconLabel, 0);
            var infoTitleLabel = new Label
            {
                Style = (Style)GetStaticResource("SubTitleLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                Text = Translate("LBL_CommunityInformation")
            };
            Grid.SetColumn(infoTitleLabel, 1);
            var infoHeaderGrid = new Grid { ColumnDefinitions = Columns("Auto, *") };
            infoHeaderGrid.Children.Add(infoIconLabel);
            infoHeaderGrid.Children.Add(infoTitleLabel);

            var avatar = new AvatarView { Size = 40 };
            avatar.SetBinding(AvatarView.SourceProperty, "Community.IconUrl");
            var nameHeaderLabel = new Label
            {
                Text = Translate("LBL_Name"),
                Style = (Style)GetStaticResource("HeaderLabelStyle")
            };
            var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
            nameLabel.SetBinding(Label.TextProperty, "Community.Name");
            var nameStack = new StackLayout { Spacing = 0 };
            Grid.SetColumn(nameStack, 1);
            nameStack.Children.Add(nameHeaderLabel);
            nameStack.Children.Add(nameLabel);
            var nameGrid = new Grid { ColumnDefinitions = Columns("Auto, *") };
            nameGrid.Children.Add(avatar);
            nameGrid.Children.Add(nameStack);

            var ownerHeaderLabel = new Label
            {
                Text = Translate("LBL_Owner"),
                Style = (Style)GetStaticResource("HeaderLabelStyle")
            };
            var ownerLabel = new Label();
            ownerLabel.SetBinding(Label.TextProperty, "Community.CreatedBy_Name");
            var ownerStack = new StackLayout { Spacing = 0 };
            ownerStack.Children.Add(ownerHeaderLabel);
            ownerStack.Children.Add(ownerLabel);

            var descriptionHeaderLabel = new Label
            {
                Text = Translate("LBL_Description"),
                Style = (Style)GetStaticResource("HeaderLabelStyle")
            };
            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, "Community.Description");
            var descriptionTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Community.Description", converter: (IValueConverter)GetStaticResource("StringNullOrEmptyBoolConverter")),
                Value = "False"
            };
            descriptionTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate("TextUndefined") });
            descriptionTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
            descriptionLabel.Triggers.Add(descriptionTrigger);
            var descriptionStack = new StackLayout { Spacing = 0 };
            descriptionStack.Children.Add(descriptionHeaderLabel);
            descriptionStack.Children.Add(descriptionLabel);

            var infoDetailsStack = new StackLayout();
            Grid.SetRow(infoDetailsStack, 1);
            infoDetailsStack.Children.Add(nameGrid);
            infoDetailsStack.Children.Add(ownerStack);
            infoDetailsStack.Children.Add(descriptionStack);

            var infoGrid = new Grid { RowDefinitions = Rows("Auto, Auto") };
            infoGrid.Children.Add(infoHeaderGrid);
            infoGrid.Children.Add(infoDetailsStack);

            var infoFrame = new Frame
            {
                Style = (Style)GetStaticResource("FrameShadow"),
                IsVisible = false
            };
            infoFrame.Triggers.Add(VisibleWhen(typeof(Frame), "ScreenMode", ScreenMode.View));
            var editInfoTap = new TapGestureRecognizer();
            editInfoTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandEditCommunityInfo");
            infoFrame.GestureRecognizers.Add(editInfoTap);
            infoFrame.Content = infoGrid;

            var editSection = new StackLayout { IsVisible = false };
            editSection.Triggers.Add(VisibleWhen(typeof(StackLayout), "ScreenMode", ScreenMode.Edit));
            editSection.Triggers.Add(VisibleWhen(typeof(StackLayout), "ScreenMode", ScreenMode.New));

            var editIconLabel = new Label
            {
                Style = (Style)GetStaticResource("FontIconLabel"),
                VerticalOptions = LayoutOptions.Center,
                Text = "\uDB83\uDDAB"
            };
            Grid.SetColumn(editIconLabel, 0);
            var editTitleLabel = new Label
            {
                Style = (Style)GetStaticResource("SubTitleLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                Text = Translate("LBL_CommunityInformation")
            };
            Grid.SetColumn(editTitleLabel, 1);
            var editHeaderGrid = new Grid { ColumnDefinitions = Columns("Auto, *") };
            editHeaderGrid.Children.Add(editIconLabel);
            editHeaderGrid.Children.Add(editTitleLabel);

            var titleHeaderLabel = new Label
            {
                Style = (Style)GetStaticResource("HeaderLabelStyle"),
                Text = Translate("LBL_Title")
            };
            var titleEntry = new CustomEntry { MaxLength = 100 };
            titleEntry.SetBinding(Entry.TextProperty, new Binding("Community.Name", BindingMode.TwoWay));
            var titleEditStack = new StackLayout { Spacing = 0 };
            titleEditStack.Children.Add(titleHeaderLabel);
            titleEditStack.Children.Add(titleEntry);

            var descriptionEditHeaderLabel = new Label
            {
                Style = (Style)GetStaticResource("HeaderLabelStyle"),
                Text = Translate("LBL_Description")
            };
            var descriptionEditor = new CustomEditor
            {
                HeightRequest = 100,
                MaxLength = 1000
            };
            descriptionEditor.SetBinding(Editor.TextProperty, new Binding("Community.Description", BindingMode.TwoWay));
            var descriptionEditStack = new StackLayout { Spacing = 0 };
            descriptionEditStack.Children.Add(descriptionEditHeaderLabel);
            descriptionEditStack.Children.Add(descriptionEditor);

            var cancelButton = new Button { Style = (Style)GetStaticResource("ButtonCancel") };
            cancelButton.SetBinding(Button.CommandProperty, "CommandDiscardCommunity");
            cancelButton.Text = Translate("BTN_Cancel");
            var saveButton = new Button { Style = (Style)GetStaticResource("ButtonOk") };
            saveButton.SetBinding(Button.CommandProperty, "CommandSaveCommunity");
            saveButton.Text = Translate("BTN_Save");
            Grid.SetColumn(saveButton, 1);
            var buttonGrid = new Grid { Padding = (Thickness)GetStaticResource("PaddingAllMargins") };
            buttonGrid.Children.Add(cancelButton);
            buttonGrid.Children.Add(saveButton);

            var editStack = new StackLayout();
            editStack.Children.Add(editHeaderGrid);
            editStack.Children.Add(titleEditStack);
            editStack.Children.Add(descriptionEditStack);
            editStack.Children.Add(buttonGrid);

            var editFrame = new Frame
            {
                Style = (Style)GetStaticResource("FrameShadow"),
                Content = editStack
            };
            editSection.Children.Add(editFrame);

            var membersIconLabel = new Label
            {
                Style = (Style)GetStaticResource("FontIconLabel"),
                VerticalOptions = LayoutOptions.Center,
                Text = "\uDB80\uDC0E"
            };
            Grid.SetColumn(membersIconLabel, 0);
            var membersTitleLabel = new Label
            {
                Style = (Style)GetStaticResource("SubTitleLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                Text = Translate("LBL_Members")
            };
            Grid.SetColumn(membersTitleLabel, 1);
            var membersHeaderGrid = new Grid { ColumnDefinitions = Columns("Auto, *, Auto") };
            membersHeaderGrid.Children.Add(membersIconLabel);
            membersHeaderGrid.Children.Add(membersTitleLabel);
            var membersHeaderStack = new StackLayout { Spacing = 0 };
            membersHeaderStack.Children.Add(membersHeaderGrid);

            var inviteGrid = new Grid
            {
                ColumnDefinitions = Columns("Auto, *"),
                IsVisible = false
            };
            inviteGrid.Triggers.Add(VisibleWhen(typeof(Grid), "IsAdministrator", "True"));
            var inviteTap = new TapGestureRecognizer();
            inviteTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandInviteMember");
            inviteGrid.GestureRecognizers.Add(inviteTap);

            var inviteIconFrame = new Frame
            {
                HeightRequest = 40,
                WidthRequest = 40,
                Padding = new Thickness(0)
            };
            inviteIconFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");
            var inviteIconLabel = new Label
            {
                Style = (Style)GetStaticResource("FontIconLabel"),
                Text = "\uDB80\uDC14"
            };
            inviteIconLabel.SetDynamicResource(Label.TextColorProperty, "LabelColorInverted");
            inviteIconLabel.HorizontalOptions = LayoutOptions.Center;
            inviteIconLabel.VerticalOptions = LayoutOptions.Center;
            inviteIconFrame.Content = inviteIconLabel;
            inviteGrid.Children.Add(inviteIconFrame);

            var inviteLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = Translate("LBL_InviteNewMember")
            };
            Grid.SetColumn(inviteLabel, 1);
            inviteGrid.Children.Add(inviteLabel);

            var membersList = new StackLayout { Spacing = 10 };
            membersList.SetBinding(BindableLayout.ItemsSourceProperty, "Members");
            BindableLayout.SetItemTemplate(membersList, new DataTemplate(LoadMemberTemplate));

            var membersStack = new StackLayout { Spacing = 10 };
            Grid.SetRow(membersStack, 1);
            membersStack.Children.Add(inviteGrid);
            membersStack.Children.Add(membersList);

            var membersGrid = new Grid { RowDefinitions = Rows("Auto, Auto") };
            membersGrid.Children.Add(membersHeaderStack);
            membersGrid.Children.Add(membersStack);

            var membersFrame = new Frame
            {
                Style = (Style)GetStaticResource("FrameShadow"),
                Content = membersGrid
            };

            var eventsIconLabel = new Label
            {
                Style = (Style)GetStaticResource("FontIconLabel"),
                VerticalOptions = LayoutOptions.Center,
                Text = "\uDB80\uDCED"
            };
            Grid.SetColumn(eventsIconLabel, 0);
            var eventsTitleLabel = new Label
            {
                Style = (Style)GetStaticResource("SubTitleLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                Text = Translate("LBL_UpcomingEvents")
            };
            Grid.SetColumn(eventsTitleLabel, 1);
            var newEventLabel = new Label
            {
                Style = (Style)GetStaticResource("FontIconLabel"),
                Text = "\uDB81\uDC15",
                IsVisible = false
            };
            Grid.SetColumn(newEventLabel, 2);
            newEventLabel.Triggers.Add(VisibleWhen(typeof(Label), "IsAdministrator", "True"));
            var newEventTap = new TapGestureRecognizer();
            newEventTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandNewEventTapped");
            newEventLabel.GestureRecognizers.Add(newEventTap);

            var eventsHeaderGrid = new Grid { ColumnDefinitions = Columns("Auto, *, Auto") };
            eventsHeaderGrid.Children.Add(eventsIconLabel);
            eventsHeaderGrid.Children.Add(eventsTitleLabel);
            eventsHeaderGrid.Children.Add(newEventLabel);
            var eventsHeaderStack = new StackLayout
            {
                Spacing = 0,
                Padding = (Thickness)GetStaticResource("PaddingAllMargins")
            };
            eventsHeaderStack.Children.Add(eventsHeaderGrid);

            var eventsList = new CollectionView
            {
                HeightRequest = 100,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal),
                ItemTemplate = new DataTemplate(LoadEventTemplate)
            };
            Grid.SetRow(eventsList, 1);
            eventsList.SetBinding(ItemsView.ItemsSourceProperty, "Events");

            var eventsGrid = new Grid { RowDefinitions = Rows("Auto, Auto") };
            eventsGrid.Children.Add(eventsHeaderStack);
            eventsGrid.Children.Add(eventsList);

            var eventsFrame = new Frame
            {
                Style = (Style)GetStaticResource("FrameShadow"),
                IsVisible = false,
                Padding = new Thickness(0)
            };
            eventsFrame.Triggers.Add(VisibleWhen(typeof(Frame), "ScreenMode", ScreenMode.View));
            eventsFrame.Content = eventsGrid;

            var contentStack = new StackLayout();
            contentStack.Children.Add(infoFrame);
            contentStack.Children.Add(editSection);
            contentStack.Children.Add(membersFrame);
            contentStack.Children.Add(eventsFrame);

            var scrollView = new ScrollView { Content = contentStack };
            Grid.SetRow(scrollView, 1);

            var rootGrid = new Grid { RowDefinitions = Rows("Auto, *") };
            rootGrid.Children.Add(headerGrid);
            rootGrid.Children.Add(scrollView);

            Content = rootGrid;
        }

        /// <summary>
        /// Builds one member row: the avatar with the member's initial, then name, e-mail and, for
        /// a pending invitation, the invitation notice. Tapping the row runs CommandMemberTapped.
        /// </summary>
        private object LoadMemberTemplate()
        {
            var memberTap = new TapGestureRecognizer();
            // The path goes through the page's BindingContext, since the row's own context is the
            // member and has no such command.
            memberTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandMemberTapped", source: communityView));
            // Passes the tapped member item itself as the command parameter.
            memberTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var avatar = new AvatarView
            {
                Size = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            avatar.SetBinding(AvatarView.TextProperty, new Binding("Consumer_Name", converter: (IValueConverter)GetStaticResource("TextToInitialConverter")));
            // The avatar and name show only for members, while the invitation notice shows only
            // for invitations; the e-mail label always shows.
            avatar.SetBinding(VisualElement.IsVisibleProperty, "IsMember");

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "Consumer_Name");
            nameLabel.SetBinding(VisualElement.IsVisibleProperty, "IsMember");
            var emailLabel = new Label();
            emailLabel.SetBinding(Label.TextProperty, "Consumer_Email");
            var invitationLabel = new Label
            {
                Text = Translate("LBL_InvitationSent"),
                FontAttributes = FontAttributes.Italic
            };
            invitationLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
            invitationLabel.SetBinding(VisualElement.IsVisibleProperty, "IsInvitation");

            var detailsStack = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(detailsStack, 1);
            detailsStack.Children.Add(nameLabel);
            detailsStack.Children.Add(emailLabel);
            detailsStack.Children.Add(invitationLabel);

            // The fixed 40-unit column matches the avatar's Size of 40.
            var memberGrid = new Grid { ColumnDefinitions = Columns("40, *") };
            memberGrid.GestureRecognizers.Add(memberTap);
            memberGrid.Children.Add(avatar);
            memberGrid.Children.Add(detailsStack);
            return memberGrid;
        }

        private object LoadEventTemplate()
        {
            return CreateEventItemTemplate().CreateContent();
        }

        private object GetStaticResource(string key)
        {
            // Page resources win over application resources. A key missing from both makes the
            // application dictionary's indexer throw.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static ColumnDefinitionCollection Columns(string definitions)
        {
            // Parses the same comma-separated form that XAML accepts, e.g. "Auto, *" gives one
            // auto-sized column and one star column.
            return (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(definitions);
        }

        private static RowDefinitionCollection Rows(string definitions)
        {
            return (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(definitions);
        }

        private static DataTrigger VisibleWhen(Type targetType, string path, object value)
        {
            // The trigger only ever sets IsVisible to true, so callers start the element hidden.
            // Several such triggers on one element show it when any of them matches, as with Edit
            // or New on the edit section.
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding(path),
                Value = value
            };
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            return trigger;
        }
    }
}
