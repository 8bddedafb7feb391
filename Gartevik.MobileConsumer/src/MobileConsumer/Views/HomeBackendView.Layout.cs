/*
 * Builds the backend home page's whole view tree in code and registers the resources and item
 * templates it uses. BuildPage creates the header, the booking item strip, the calendar toolbar, a
 * content host, a floating add button and a view selection overlay, all bound by path to the
 * page's binding context. Three alternative calendar bodies (agenda list, day calendar with slot
 * list, month calendar) are built up front, kept in fields and in the page resources, and only the
 * agenda one is placed into the host. Item templates are backed by small loader classes whose
 * LoadDataTemplate runs each time a list needs a new item view.
 */
namespace Gartevik.MobileConsumer.Views
{
	public partial class HomeBackendView : global::Gartevik.Core.Base.ContentPageBase
	{
		/// <summary>
		/// Agenda body: holds the agenda collection view. The same instance is stored in the page
		/// resources under the same key.
		/// </summary>
		private global::Xamarin.Forms.ContentView ContentView_Agenda;
		private global::Xamarin.Forms.CollectionView collectionViewAgenda;
		/// <summary>
		/// Day body: a grid with the day calendar on top and the booking slot list below. It is
		/// also stored in the page resources under the same key.
		/// </summary>
		private global::Xamarin.Forms.ContentView ContentView_Day;
		private global::Gartevik.Controls.CustomCalendar_Day calendarDay;
		/// <summary>
		/// Month body: wraps the month calendar directly. It is also stored in the page resources
		/// under the same key.
		/// </summary>
		private global::Xamarin.Forms.ContentView ContentView_Month;
		private global::Gartevik.Controls.CustomCalendar_Month calendarMonth;
		/// <summary>
		/// Host in the page's last row whose Content is the calendar body on screen. BuildPage
		/// starts it on the agenda body.
		/// </summary>
		private global::Xamarin.Forms.ContentView contentView;

		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void BuildPage()
		{
			// A fresh dictionary is created on each call and later assigned to this.Resources.
			// That replaces any dictionary the page had before, so every keyed resource added
			// below must be unique within this one call.
			var resources = new global::Xamarin.Forms.ResourceDictionary();

			var agendaContentView = new global::Xamarin.Forms.ContentView();
			var agendaCollectionView = new global::Xamarin.Forms.CollectionView();
			var dayContentView = new global::Xamarin.Forms.ContentView();
			var dayGrid = new global::Xamarin.Forms.Grid();
			var dayCalendar = new global::Gartevik.Controls.CustomCalendar_Day();
			var bookingSlotsCollectionView = new global::Xamarin.Forms.CollectionView();
			var monthContentView = new global::Xamarin.Forms.ContentView();
			var monthCalendar = new global::Gartevik.Controls.CustomCalendar_Month();
			var calendarContentView = new global::Xamarin.Forms.ContentView();

			// Reuses the page's name scope if one exists, otherwise attaches a new one. This lets
			// the names registered below be found by name lookups on the page.
			global::Xamarin.Forms.Internals.INameScope nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this);
			if (nameScope == null)
				nameScope = new global::Xamarin.Forms.Internals.NameScope();
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			// StyleId is only filled in when it is still null, so an identifier assigned earlier
			// is kept. The same rule applies to each named element below.
			if (this.StyleId == null)
				this.StyleId = "homeBackendView";
			nameScope.RegisterName("ContentView_Agenda", agendaContentView);
			if (agendaContentView.StyleId == null)
				agendaContentView.StyleId = "ContentView_Agenda";
			nameScope.RegisterName("collectionViewAgenda", agendaCollectionView);
			if (agendaCollectionView.StyleId == null)
				agendaCollectionView.StyleId = "collectionViewAgenda";
			nameScope.RegisterName("ContentView_Day", dayContentView);
			if (dayContentView.StyleId == null)
				dayContentView.StyleId = "ContentView_Day";
			nameScope.RegisterName("calendarDay", dayCalendar);
			if (dayCalendar.StyleId == null)
				dayCalendar.StyleId = "calendarDay";
			nameScope.RegisterName("ContentView_Month", monthContentView);
			if (monthContentView.StyleId == null)
				monthContentView.StyleId = "ContentView_Month";
			nameScope.RegisterName("calendarMonth", monthCalendar);
			if (monthCalendar.StyleId == null)
				monthCalendar.StyleId = "calendarMonth";
			nameScope.RegisterName("contentView", calendarContentView);
			if (calendarContentView.StyleId == null)
				calendarContentView.StyleId = "contentView";
			// The local instances are copied into the fields only after they are registered.
			// Fields and name scope therefore point at the same objects that end up in the tree or
			// the resources.
			this.homeBackendView = this;
			this.ContentView_Agenda = agendaContentView;
			this.collectionViewAgenda = agendaCollectionView;
			this.ContentView_Day = dayContentView;
			this.calendarDay = dayCalendar;
			this.ContentView_Month = monthContentView;
			this.calendarMonth = monthCalendar;
			this.contentView = calendarContentView;

			// Page resources
			this.Resources = resources;
			// ResourceDictionary.Add throws on a duplicate key, so each key in this method may
			// appear only once.
			resources.Add("EventsDateTimeOffsetConverter", new global::Gartevik.Controls.Converters.EventsDateTimeOffsetConverter());
			resources.Add("CountToBoolConverter", new global::Gartevik.Controls.Converters.CountToBoolConverter());
			resources.Add("DateTimeOffsetConverter", new global::Gartevik.Controls.Converters.DateTimeOffsetConverter());
			resources.Add("TimeSpanConverter", new global::Gartevik.Controls.Converters.TimeSpanConverter());

			// The DataTemplate has no content type of its own. Setting LoadTemplate makes every
			// CreateContent call run the loader, so each realized item gets its own new view.
			var agendaGroupDataTemplate = new global::Xamarin.Forms.DataTemplate();
			var agendaGroupLoader = new AgendaGroupTemplateLoader();
			// The loader is given the chain of objects from the template outward to the page,
			// innermost first, plus the page itself as root.
			agendaGroupLoader.parentValues = new object[] { agendaGroupDataTemplate, resources, this };
			agendaGroupLoader.root = this;
			((global::Xamarin.Forms.Internals.IDataTemplate)agendaGroupDataTemplate).LoadTemplate = new global::System.Func<object>(agendaGroupLoader.LoadDataTemplate);
			resources.Add("AgendaGroupDataTemplate", agendaGroupDataTemplate);

			var agendaItemDataTemplate = new global::Xamarin.Forms.DataTemplate();
			var agendaItemLoader = new AgendaItemTemplateLoader();
			agendaItemLoader.parentValues = new object[] { agendaItemDataTemplate, resources, this };
			agendaItemLoader.root = this;
			((global::Xamarin.Forms.Internals.IDataTemplate)agendaItemDataTemplate).LoadTemplate = new global::System.Func<object>(agendaItemLoader.LoadDataTemplate);
			resources.Add("AgendaItemDataTemplate", agendaItemDataTemplate);

			// The selector carries both agenda templates. Assigned as the ItemTemplate, it lets
			// the list pick a header or a booking row per item.
			var agendaTemplateSelector = new global::Gartevik.MobileConsumer.ViewModels.AgendaDataTemplateSelector();
			agendaTemplateSelector.GroupTemplate = agendaGroupDataTemplate;
			agendaTemplateSelector.ItemTemplate = agendaItemDataTemplate;
			resources.Add("AgendatDataTemplateSelector", agendaTemplateSelector);

			var categoryDataTemplate = new global::Xamarin.Forms.DataTemplate();
			var categoryLoader = new CategoryTemplateLoader();
			categoryLoader.parentValues = new object[] { categoryDataTemplate, resources, this };
			categoryLoader.root = this;
			((global::Xamarin.Forms.Internals.IDataTemplate)categoryDataTemplate).LoadTemplate = new global::System.Func<object>(categoryLoader.LoadDataTemplate);
			resources.Add("CategoryTemplate", categoryDataTemplate);

			// Agenda view
			agendaCollectionView.SetBinding(global::Xamarin.Forms.ItemsView.ItemsSourceProperty, new global::Xamarin.Forms.Binding("AgendaItems"));
			agendaCollectionView.ItemTemplate = agendaTemplateSelector;
			agendaContentView.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, agendaCollectionView);
			// The agenda body is kept as a resource as well as in the ContentView_Agenda field and
			// the host. Day and month bodies follow the same pattern below.
			resources.Add("ContentView_Agenda", agendaContentView);

			// Day view
			dayGrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
			dayGrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Star });
			dayCalendar.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
			// TwoWay, so a date picked on the calendar is written back to SelectedDate as well as
			// read from it.
			dayCalendar.SetBinding(global::Gartevik.Controls.CustomCalendar_Day.SelectedDateProperty, new global::Xamarin.Forms.Binding("SelectedDate", global::Xamarin.Forms.BindingMode.TwoWay));
			// The day and month calendars bind the same MinimumDate, MaximumDate and
			// CommandDateChanged paths, so both are limited to the same range and report changes
			// through the same command.
			dayCalendar.SetBinding(global::Gartevik.Controls.CustomCalendar_Day.MinDateProperty, new global::Xamarin.Forms.Binding("MinimumDate"));
			dayCalendar.SetBinding(global::Gartevik.Controls.CustomCalendar_Day.MaxDateProperty, new global::Xamarin.Forms.Binding("MaximumDate"));
			dayCalendar.SetBinding(global::Gartevik.Controls.CustomCalendar_Day.DateChangedCommandProperty, new global::Xamarin.Forms.Binding("CommandDateChanged"));
			dayCalendar.SetValue(global::Gartevik.Controls.CustomCalendar_Day.DateBackgroundColorProperty, global::Xamarin.Forms.Color.White);
			dayCalendar.SetValue(global::Gartevik.Controls.CustomCalendar_Day.DateTextColorProperty, global::Xamarin.Forms.Color.Black);
			// Dynamic resources stay linked to the named resource and update if it is replaced.
			// The fixed White and Black colours here do not change.
			dayCalendar.SetDynamicResource(global::Gartevik.Controls.CustomCalendar_Day.SelectedDateBackgroundColorProperty, "Accent");
			dayCalendar.SetValue(global::Gartevik.Controls.CustomCalendar_Day.SelectedDateTextColorProperty, global::Xamarin.Forms.Color.White);
			dayCalendar.SetDynamicResource(global::Gartevik.Controls.CustomCalendar_Day.DisabledDateBackgroundColorProperty, "CalendarSlotUnavailableColor");
			dayCalendar.SetValue(global::Gartevik.Controls.CustomCalendar_Day.DisabledDateTextColorProperty, global::Xamarin.Forms.Color.Black);
			dayGrid.Children.Add(dayCalendar);

			bookingSlotsCollectionView.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
			bookingSlotsCollectionView.SetBinding(global::Xamarin.Forms.ItemsView.ItemsSourceProperty, new global::Xamarin.Forms.Binding("BookingSlots"));
			// With SelectionMode None, tapping a slot row selects nothing in the list itself.
			bookingSlotsCollectionView.SetValue(global::Xamarin.Forms.SelectableItemsView.SelectionModeProperty, global::Xamarin.Forms.SelectionMode.None);
			bookingSlotsCollectionView.SetValue(global::Xamarin.Forms.ItemsView.HorizontalScrollBarVisibilityProperty, global::Xamarin.Forms.ScrollBarVisibility.Always);
			// MeasureFirstItem measures only the first item and reuses that size for every row.
			// Slot rows need one common height, or later rows are clipped or padded.
			bookingSlotsCollectionView.SetValue(global::Xamarin.Forms.StructuredItemsView.ItemSizingStrategyProperty, global::Xamarin.Forms.ItemSizingStrategy.MeasureFirstItem);
			var bookingSlotsLayout = new global::Xamarin.Forms.LinearItemsLayout(global::Xamarin.Forms.ItemsLayoutOrientation.Vertical);
			bookingSlotsLayout.SetValue(global::Xamarin.Forms.LinearItemsLayout.ItemSpacingProperty, 0d);
			bookingSlotsCollectionView.SetValue(global::Xamarin.Forms.StructuredItemsView.ItemsLayoutProperty, bookingSlotsLayout);
			var bookingSlotDataTemplate = new global::Xamarin.Forms.DataTemplate();
			var bookingSlotLoader = new BookingSlotTemplateLoader();
			// This chain is longer than the others because the slot template sits inside the list,
			// the day grid and the day body before reaching the resources and the page.
			bookingSlotLoader.parentValues = new object[] { bookingSlotDataTemplate, bookingSlotsCollectionView, dayGrid, dayContentView, resources, this };
			bookingSlotLoader.root = this;
			((global::Xamarin.Forms.Internals.IDataTemplate)bookingSlotDataTemplate).LoadTemplate = new global::System.Func<object>(bookingSlotLoader.LoadDataTemplate);
			bookingSlotsCollectionView.SetValue(global::Xamarin.Forms.ItemsView.ItemTemplateProperty, bookingSlotDataTemplate);
			dayGrid.Children.Add(bookingSlotsCollectionView);
			dayContentView.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, dayGrid);
			// Views held only in resources have no parent, so their bindings stay unresolved until
			// the view is placed in the page tree and inherits the binding context.
			resources.Add("ContentView_Day", dayContentView);

			// Month view
			monthCalendar.SetBinding(global::Gartevik.Controls.CustomCalendar_Month.MinDateProperty, new global::Xamarin.Forms.Binding("MinimumDate"));
			monthCalendar.SetBinding(global::Gartevik.Controls.CustomCalendar_Month.MaxDateProperty, new global::Xamarin.Forms.Binding("MaximumDate"));
			monthCalendar.SetBinding(global::Gartevik.Controls.CustomCalendar_Month.DateChangedCommandProperty, new global::Xamarin.Forms.Binding("CommandDateChanged"));
			monthCalendar.SetValue(global::Gartevik.Controls.CustomCalendar_Month.DateBackgroundColorProperty, global::Xamarin.Forms.Color.White);
			monthCalendar.SetValue(global::Gartevik.Controls.CustomCalendar_Month.DateTextColorProperty, global::Xamarin.Forms.Color.Black);
			monthCalendar.SetDynamicResource(global::Gartevik.Controls.CustomCalendar_Month.SelectedDateBackgroundColorProperty, "Accent");
			monthCalendar.SetValue(global::Gartevik.Controls.CustomCalendar_Month.SelectedDateTextColorProperty, global::Xamarin.Forms.Color.White);
			monthCalendar.SetDynamicResource(global::Gartevik.Controls.CustomCalendar_Month.DisabledDateBackgroundColorProperty, "CalendarSlotUnavailableColor");
			monthCalendar.SetValue(global::Gartevik.Controls.CustomCalendar_Month.DisabledDateTextColorProperty, global::Xamarin.Forms.Color.Black);
			// Date selection is turned off on the month calendar. Taps reach the view model only
			// through CalendarButtonTappedCommand, and MonthEventDates supplies the dates to mark.
			monthCalendar.SetValue(global::Gartevik.Controls.CustomCalendar_Month.IsDateSelectionEnabledProperty, false);
			monthCalendar.SetBinding(global::Gartevik.Controls.CustomCalendar_Month.EventDatesProperty, new global::Xamarin.Forms.Binding("MonthEventDates"));
			monthCalendar.SetBinding(global::Gartevik.Controls.CustomCalendar_Month.CalendarButtonTappedCommandProperty, new global::Xamarin.Forms.Binding("CalendarMonthButtonTappedCommand"));
			monthContentView.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, monthCalendar);
			resources.Add("ContentView_Month", monthContentView);

			// Turned on after every binding above has been declared. The bindings are created
			// against whatever binding context the page then gets.
			this.SetValue(global::Gartevik.MobileConsumer.ViewModels.ViewModelLocator.AutoWireViewModelProperty, true);

			// Page layout
			var rootGrid = new global::Xamarin.Forms.Grid();
			// Rows 0 to 2 (header, booking items, toolbar) are Auto. Row 3 (calendar body) is Star
			// and takes the rest of the height.
			rootGrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
			rootGrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
			rootGrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
			rootGrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Star });
			// Zero row spacing keeps a hidden Auto row from leaving a gap. For example, with the
			// booking item strip invisible, the header and toolbar sit directly against each
			// other.
			rootGrid.RowSpacing = 0d;

			// Header
			var headerGrid = new global::Xamarin.Forms.Grid();
			headerGrid.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
			headerGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Auto });
			headerGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });
			headerGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Auto });

			var flyoutButton = new global::Xamarin.Forms.Button();
			// Application-level resources read through the indexer are fetched once at build time.
			// A missing key throws, and a later change to the resource is not picked up, unlike
			// SetDynamicResource.
			flyoutButton.Style = (global::Xamarin.Forms.Style)global::Xamarin.Forms.Application.Current.Resources["ButtonFontTansparent"];
			flyoutButton.SetValue(global::Xamarin.Forms.Button.TextProperty, "\uDB80\uDF5C");
			flyoutButton.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			flyoutButton.SetBinding(global::Xamarin.Forms.Button.CommandProperty, new global::Xamarin.Forms.Binding("CommandShowFlyout"));
			headerGrid.Children.Add(flyoutButton);

			var outletNameLabel = new global::Xamarin.Forms.Label();
			outletNameLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
			outletNameLabel.Style = (global::Xamarin.Forms.Style)global::Xamarin.Forms.Application.Current.Resources["PageTitleLabelStyle"];
			// Binds through CurrentTenantOutlet. While that is null, the label shows nothing and
			// no error is raised.
			outletNameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("CurrentTenantOutlet.Name"));
			outletNameLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			outletNameLabel.SetValue(global::Xamarin.Forms.Label.MaxLinesProperty, 1);
			headerGrid.Children.Add(outletNameLabel);
			rootGrid.Children.Add(headerGrid);

			// Booking items
			var bookingItemsGrid = new global::Xamarin.Forms.Grid();
			bookingItemsGrid.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
			// Hidden by default. The trigger makes it visible only while HasMultipleBookingItems
			// matches "True", and when the condition stops matching the setter is undone and the
			// row hides again.
			bookingItemsGrid.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, false);
			var multipleItemsTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Grid));
			multipleItemsTrigger.Binding = new global::Xamarin.Forms.Binding("HasMultipleBookingItems");
			multipleItemsTrigger.Value = "True";
			multipleItemsTrigger.Setters.Add(new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.VisualElement.IsVisibleProperty, Value = true });
			bookingItemsGrid.Triggers.Add(multipleItemsTrigger);

			var bookingItemsScrollView = new global::Xamarin.Forms.ScrollView();
			bookingItemsScrollView.SetValue(global::Xamarin.Forms.ScrollView.OrientationProperty, global::Xamarin.Forms.ScrollOrientation.Horizontal);
			// A 10 unit padding on every side of the horizontally scrolling strip.
			bookingItemsScrollView.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(10d));
			var bookingItemsStack = new global::Xamarin.Forms.StackLayout();
			bookingItemsStack.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0d);
			// BindableLayout makes one child per booking item of the current outlet, using the
			// category template, and rebuilds the children when the bound collection changes.
			bookingItemsStack.SetBinding(global::Xamarin.Forms.BindableLayout.ItemsSourceProperty, new global::Xamarin.Forms.Binding("CurrentTenantOutlet.BookingItems"));
			bookingItemsStack.SetValue(global::Xamarin.Forms.BindableLayout.ItemTemplateProperty, categoryDataTemplate);
			bookingItemsStack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
			bookingItemsScrollView.Content = bookingItemsStack;
			bookingItemsGrid.Children.Add(bookingItemsScrollView);
			rootGrid.Children.Add(bookingItemsGrid);

			// Calendar toolbar
			var toolbarGrid = new global::Xamarin.Forms.Grid();
			toolbarGrid.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
			var toolbarStack = new global::Xamarin.Forms.StackLayout();
			var toolbarColumnsGrid = new global::Xamarin.Forms.Grid();
			toolbarColumnsGrid.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
			toolbarColumnsGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });
			toolbarColumnsGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });
			toolbarColumnsGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });
			// The three Star columns split the toolbar width equally. For a 360 wide bar minus
			// padding, each of the description, date and buttons columns gets one third.
			toolbarColumnsGrid.Padding = (global::Xamarin.Forms.Thickness)global::Xamarin.Forms.Application.Current.Resources["PaddingHorizontalMargins"];

			var calendarViewDescriptionLabel = new global::Xamarin.Forms.Label();
			calendarViewDescriptionLabel.Style = (global::Xamarin.Forms.Style)global::Xamarin.Forms.Application.Current.Resources["SubTitleLabelStyle"];
			calendarViewDescriptionLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("CalendarViewDescription"));
			calendarViewDescriptionLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			toolbarColumnsGrid.Children.Add(calendarViewDescriptionLabel);

			var firstVisibleDateLabel = new global::Xamarin.Forms.Label();
			firstVisibleDateLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
			firstVisibleDateLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			firstVisibleDateLabel.SetValue(global::Xamarin.Forms.Label.FontAttributesProperty, global::Xamarin.Forms.FontAttributes.Bold);
			firstVisibleDateLabel.SetDynamicResource(global::Xamarin.Forms.Label.FontSizeProperty, "MediumSize");
			firstVisibleDateLabel.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
			firstVisibleDateLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			// The date label is hidden unless the first visible agenda item reports IsGroup as
			// False. While FirstVisibleAgendaItem is null, the condition does not match and the
			// label stays hidden.
			firstVisibleDateLabel.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, false);
			var notGroupTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label));
			notGroupTrigger.Binding = new global::Xamarin.Forms.Binding("FirstVisibleAgendaItem.IsGroup");
			notGroupTrigger.Value = "False";
			notGroupTrigger.Setters.Add(new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.VisualElement.IsVisibleProperty, Value = true });
			firstVisibleDateLabel.Triggers.Add(notGroupTrigger);
			// The formatted text joins the week day, day and month of the first visible item with
			// single spaces. For values A, B and C it reads "A B C".
			var firstVisibleDateText = new global::Xamarin.Forms.FormattedString();
			var weekDaySpan = new global::Xamarin.Forms.Span();
			weekDaySpan.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("FirstVisibleAgendaItem.WeekDay"));
			firstVisibleDateText.Spans.Add(weekDaySpan);
			firstVisibleDateText.Spans.Add(new global::Xamarin.Forms.Span { Text = " " });
			var daySpan = new global::Xamarin.Forms.Span();
			daySpan.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("FirstVisibleAgendaItem.Day"));
			firstVisibleDateText.Spans.Add(daySpan);
			firstVisibleDateText.Spans.Add(new global::Xamarin.Forms.Span { Text = " " });
			var monthSpan = new global::Xamarin.Forms.Span();
			monthSpan.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("FirstVisibleAgendaItem.Month"));
			firstVisibleDateText.Spans.Add(monthSpan);
			firstVisibleDateLabel.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, firstVisibleDateText);
			toolbarColumnsGrid.Children.Add(firstVisibleDateLabel);

			var toolbarButtonsStack = new global::Xamarin.Forms.StackLayout();
			toolbarButtonsStack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
			toolbarButtonsStack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
			// End alignment pushes the icon buttons to the right edge of the third column, 20
			// units apart.
			toolbarButtonsStack.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 20d);
			toolbarButtonsStack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);

			var focusTodayLabel = new global::Xamarin.Forms.Label();
			focusTodayLabel.Style = (global::Xamarin.Forms.Style)global::Xamarin.Forms.Application.Current.Resources["FontIconLabel"];
			focusTodayLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			// The focus today icon is visible only while CurrentCalendarView matches "Day". Its
			// tap runs CommandFocusToday.
			focusTodayLabel.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, false);
			focusTodayLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uDB80\uDCF6");
			var dayViewTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label));
			dayViewTrigger.Binding = new global::Xamarin.Forms.Binding("CurrentCalendarView");
			dayViewTrigger.Value = "Day";
			dayViewTrigger.Setters.Add(new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.VisualElement.IsVisibleProperty, Value = true });
			focusTodayLabel.Triggers.Add(dayViewTrigger);
			var focusTodayTap = new global::Xamarin.Forms.TapGestureRecognizer();
			focusTodayTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("CommandFocusToday"));
			focusTodayLabel.GestureRecognizers.Add(focusTodayTap);
			toolbarButtonsStack.Children.Add(focusTodayLabel);

			// The tap is attached to a grid wrapping the icon, so the whole wrapper area opens the
			// view selection.
			var calendarViewSelectorGrid = new global::Xamarin.Forms.Grid();
			var calendarViewSelectorTap = new global::Xamarin.Forms.TapGestureRecognizer();
			calendarViewSelectorTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("CommandShowCalendarViewSelection"));
			calendarViewSelectorGrid.GestureRecognizers.Add(calendarViewSelectorTap);
			var calendarViewIconLabel = new global::Xamarin.Forms.Label();
			calendarViewIconLabel.Style = (global::Xamarin.Forms.Style)global::Xamarin.Forms.Application.Current.Resources["FontIconLabel"];
			calendarViewIconLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			// Exactly one of the three triggers matches at a time and sets the icon text for
			// Agenda, Day or Month. For any other value, no trigger applies and the label has no
			// text.
			var agendaIconTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label));
			agendaIconTrigger.Binding = new global::Xamarin.Forms.Binding("CurrentCalendarView");
			agendaIconTrigger.Value = "Agenda";
			agendaIconTrigger.Setters.Add(new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.TextProperty, Value = "\uDB81\uDD6A" });
			calendarViewIconLabel.Triggers.Add(agendaIconTrigger);
			var dayIconTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label));
			dayIconTrigger.Binding = new global::Xamarin.Forms.Binding("CurrentCalendarView");
			dayIconTrigger.Value = "Day";
			dayIconTrigger.Setters.Add(new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.TextProperty, Value = "\uDB81\uDD6F" });
			calendarViewIconLabel.Triggers.Add(dayIconTrigger);
			var monthIconTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label));
			monthIconTrigger.Binding = new global::Xamarin.Forms.Binding("CurrentCalendarView");
			monthIconTrigger.Value = "Month";
			monthIconTrigger.Setters.Add(new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.TextProperty, Value = "\uDB83\uDE17" });
			calendarViewIconLabel.Triggers.Add(monthIconTrigger);
			calendarViewSelectorGrid.Children.Add(calendarViewIconLabel);
			toolbarButtonsStack.Children.Add(calendarViewSelectorGrid);
			toolbarColumnsGrid.Children.Add(toolbarButtonsStack);
			toolbarStack.Children.Add(toolbarColumnsGrid);
			toolbarGrid.Children.Add(toolbarStack);
			rootGrid.Children.Add(toolbarGrid);

			// Calendar content
			calendarContentView.SetValue(global::Xamarin.Forms.Grid.RowProperty, 3);
			// Only the agenda body is placed here initially. The day and month bodies stay out of
			// the tree until something sets the host's Content to them.
			calendarContentView.Content = agendaContentView;
			rootGrid.Children.Add(calendarContentView);

			// New booking button
			var addBookingButton = new global::Xamarin.Forms.Button();
			// Shares row 3 with the calendar host and is added after it. End alignment on both
			// axes floats the button over the bottom right corner of the calendar body.
			addBookingButton.SetValue(global::Xamarin.Forms.Grid.RowProperty, 3);
			addBookingButton.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
			addBookingButton.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
			addBookingButton.Style = (global::Xamarin.Forms.Style)global::Xamarin.Forms.Application.Current.Resources["CircleButtonFont"];
			addBookingButton.Margin = (global::Xamarin.Forms.Thickness)global::Xamarin.Forms.Application.Current.Resources["PaddingAllMargins"];
			addBookingButton.SetDynamicResource(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "Primary");
			addBookingButton.SetDynamicResource(global::Xamarin.Forms.Button.TextColorProperty, "LabelColorInverted");
			addBookingButton.SetValue(global::Xamarin.Forms.Button.TextProperty, "\uDB81\uDC15");
			addBookingButton.SetBinding(global::Xamarin.Forms.Button.CommandProperty, new global::Xamarin.Forms.Binding("CommandAddNewBooking"));
			rootGrid.Children.Add(addBookingButton);

			// Calendar view selection overlay
			var overlayBoxView = new global::Xamarin.Forms.BoxView();
			overlayBoxView.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
			overlayBoxView.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 4);
			overlayBoxView.SetValue(global::Xamarin.Forms.BoxView.ColorProperty, global::Xamarin.Forms.Color.Black);
			overlayBoxView.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.5);
			overlayBoxView.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("IsCalendarViewSelectionVisible"));
			var overlayTap = new global::Xamarin.Forms.TapGestureRecognizer();
			overlayTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("CommandShowCalendarViewSelection"));
			overlayBoxView.GestureRecognizers.Add(overlayTap);
			rootGrid.Children.Add(overlayBoxView);

			// Added last, so the selection panel draws above the dim layer. Both bind the same
			// IsCalendarViewSelectionVisible flag and appear and hide together.
			var selectionFrame = new global::Xamarin.Forms.Frame();
			selectionFrame.SetValue(global::Xamarin.Forms.Grid.RowProperty, 3);
			selectionFrame.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("IsCalendarViewSelectionVisible"));
			selectionFrame.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
			selectionFrame.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
			selectionFrame.SetValue(global::Xamarin.Forms.Frame.CornerRadiusProperty, 0f);
			selectionFrame.Padding = (global::Xamarin.Forms.Thickness)global::Xamarin.Forms.Application.Current.Resources["PaddingAllMargins"];

			var selectionStack = new global::Xamarin.Forms.StackLayout();
			selectionStack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
			selectionStack.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 20d);

			// The close icon runs CommandShowCalendarViewSelection, the same command as the
			// toolbar selector and the dim layer. All three tap points go through that one
			// command.
			var closeSelectionLabel = new global::Xamarin.Forms.Label();
			closeSelectionLabel.Style = (global::Xamarin.Forms.Style)global::Xamarin.Forms.Application.Current.Resources["FontIconLabel"];
			closeSelectionLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uDB80\uDD56");
			closeSelectionLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
			closeSelectionLabel.SetDynamicResource(global::Xamarin.Forms.Label.FontSizeProperty, "ExtraBigSize");
			var closeSelectionTap = new global::Xamarin.Forms.TapGestureRecognizer();
			closeSelectionTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("CommandShowCalendarViewSelection"));
			closeSelectionLabel.GestureRecognizers.Add(closeSelectionTap);
			selectionStack.Children.Add(closeSelectionLabel);

			// Each option pairs a calendar view value with a translation key and the same icon
			// string the toolbar trigger shows for that view.
			selectionStack.Children.Add(CreateCalendarViewOption(global::Gartevik.Controls.CalendarView.Agenda, "LBL_Agenda", "\uDB81\uDD6A"));
			selectionStack.Children.Add(CreateCalendarViewOption(global::Gartevik.Controls.CalendarView.Day, "LBL_Day", "\uDB81\uDD6F"));
			selectionStack.Children.Add(CreateCalendarViewOption(global::Gartevik.Controls.CalendarView.Month, "LBL_Month", "\uDB83\uDE17"));

			selectionFrame.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, selectionStack);
			rootGrid.Children.Add(selectionFrame);

			// The finished tree becomes the page content only after every child, trigger and
			// binding is in place.
			this.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, rootGrid);
		}

		/// <summary>
		/// Builds one tappable row of the selection panel: translated text, then an icon. Tapping
		/// it sends the given calendar view to CommandSetCalendarView.
		/// </summary>
		private static global::Xamarin.Forms.StackLayout CreateCalendarViewOption(global::Gartevik.Controls.CalendarView calendarView, string translationKey, string icon)
		{
			var optionStack = new global::Xamarin.Forms.StackLayout();
			optionStack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
			optionStack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
			optionStack.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 20d);
			var optionTap = new global::Xamarin.Forms.TapGestureRecognizer();
			optionTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("CommandSetCalendarView"));
			// The parameter is a fixed enum value rather than a binding, so each row always sends
			// its own view, for example CalendarView.Day for the day row.
			optionTap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, calendarView);
			optionStack.GestureRecognizers.Add(optionTap);

			var optionTextLabel = new global::Xamarin.Forms.Label();
			var translate = new global::Gartevik.Core.Extensions.TranslateExtension();
			translate.Text = translationKey;
			// The translation is resolved once here and assigned as plain text, not bound, so the
			// label keeps the text it had when the panel was built.
			optionTextLabel.Text = (string)translate.ProvideValue(null);
			optionTextLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			optionTextLabel.SetValue(global::Xamarin.Forms.Label.FontAttributesProperty, global::Xamarin.Forms.FontAttributes.Bold);
			optionStack.Children.Add(optionTextLabel);

			var optionIconLabel = new global::Xamarin.Forms.Label();
			// Like the page's other style lookups, the style is read once from the application
			// resources and the indexer throws if the key is absent.
			optionIconLabel.Style = (global::Xamarin.Forms.Style)global::Xamarin.Forms.Application.Current.Resources["FontIconLabel"];
			optionIconLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, icon);
			optionIconLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			optionIconLabel.SetDynamicResource(global::Xamarin.Forms.Label.FontSizeProperty, "ExtraBigSize");
			optionStack.Children.Add(optionIconLabel);
			return optionStack;
		}

		/// <summary>
		/// Loads one day header of the agenda.
		/// </summary>
		private sealed class AgendaGroupTemplateLoader
		{
			/// <summary>
			/// The object chain from the template outward, ending with the page. LoadDataTemplate
			/// here does not read it.
			/// </summary>
			internal object[] parentValues;
			internal HomeBackendView root;

			/// <summary>
			/// Runs once per header view the agenda list realizes. It returns the content created
			/// from the template CreateAgendaDayHeaderTemplate returns.
			/// </summary>
			internal object LoadDataTemplate() => CreateAgendaDayHeaderTemplate().CreateContent();
		}

		/// <summary>
		/// Loads one booking row of the agenda from the BookingTemplate resource of HomeBackendView.xaml.
		/// </summary>
		private sealed class AgendaItemTemplateLoader
		{
			/// <summary>
			/// The object chain from the template outward, ending with the page, as set in
			/// BuildPage.
			/// </summary>
			internal object[] parentValues;
			internal HomeBackendView root;

			/// <summary>
			/// The key is looked up on the page's resources at load time, not during BuildPage.
			/// BookingTemplate must be present as a DataTemplate by the time the first booking row
			/// is created, or the indexer or cast throws.
			/// </summary>
			internal object LoadDataTemplate() => ((global::Xamarin.Forms.DataTemplate)root.Resources["BookingTemplate"]).CreateContent();
		}

		/// <summary>
		/// Loads one booking item chip of the outlet.
		/// </summary>
		private sealed class CategoryTemplateLoader
		{
			internal object[] parentValues;
			internal HomeBackendView root;

			/// <summary>
			/// Each chip in the booking item strip gets new content from the template
			/// CreateBookingItemTemplate returns.
			/// </summary>
			internal object LoadDataTemplate() => root.CreateBookingItemTemplate().CreateContent();
		}

		/// <summary>
		/// Loads one slot row of the day calendar.
		/// </summary>
		private sealed class BookingSlotTemplateLoader
		{
			internal object[] parentValues;
			internal HomeBackendView root;

			/// <summary>
			/// Returns the view from CreateBookingSlotView directly instead of going through a
			/// template. Each slot row receives whatever that call builds.
			/// </summary>
			internal object LoadDataTemplate() => root.CreateBookingSlotView();
		}
	}
}
