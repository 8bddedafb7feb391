/*
 * A Xamarin.Forms view that pairs a search entry with a collection view of BaseModel items and
 * narrows the list as the user types. Items arrive through the second constructor, SetDataSource
 * or the ItemsSource bindable property. SetDataSource writes each item's PickerDisplayText from
 * DisplayMemberPath, and the filter, the default template and the Completed match all read that
 * text. When a caller view model is supplied, choosing an item or pressing Completed navigates
 * back with a result. Without one, a selection runs CommandItemSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Gartevik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomAutoCompleteEntry : ContentView
    {
        /// <summary>
        /// Set only by the second constructor. When it is non-null, selection and Completed
        /// navigate back through its NavigationService instead of running commands.
        /// </summary>
        private ViewModelBase CallerViewModel;
        /// <summary>
        /// Copy of the current items with PickerDisplayText filled in. It stays null until a queued
        /// SetDataSource callback runs with non-null input, and FilterSearchData does nothing while
        /// it is null.
        /// </summary>
        private List<BaseModel> _dataSource;
        public List<BaseModel> DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
            }
        }
        /// <summary>
        /// Property-changed callback for ItemsSourceProperty. Only a value that is an
        /// IEnumerable&lt;BaseModel&gt; is copied into SetDataSource. Null, a non-generic
        /// collection or a list of other types leaves the current items as they are.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                if (bindable is CustomAutoCompleteEntry pageView)
                {
                    if (newValue is IEnumerable<BaseModel> appEntity)
                        pageView.SetDataSource(appEntity.ToList());
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                // Logs the exception and then rethrows it to whatever set the bindable property.
                throw ex;
            }
        }
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set
            {
                SetValue(ItemsSourceProperty, value);
                // Bindings from XAML call SetValue directly, so this extra notification runs only
                // when code sets the CLR property. The same holds for each setter below.
                OnPropertyChanged();
            }
        }
        public DataTemplate DataTemplate
        {
            get => (DataTemplate)GetValue(DataTemplateProperty);
            set
            {
                SetValue(DataTemplateProperty, value);
                OnPropertyChanged();
            }
        }
        public System.Windows.Input.ICommand CommandItemSelected
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandItemSelectedProperty);
            set
            {
                SetValue(CommandItemSelectedProperty, value);
                OnPropertyChanged();
            }
        }
        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set
            {
                SetValue(DisplayMemberPathProperty, value);
                OnPropertyChanged();
            }
        }
        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set
            {
                SetValue(SearchTextProperty, value);
                OnPropertyChanged();
            }
        }
        public System.Windows.Input.ICommand CommandSearchTextFocused
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandSearchTextFocusedProperty);
            set
            {
                SetValue(CommandSearchTextFocusedProperty, value);
                OnPropertyChanged();
            }
        }
        public System.Windows.Input.ICommand CommandTextChanged
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandTextChangedProperty);
            set
            {
                SetValue(CommandTextChangedProperty, value);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Exposes the inner entry named txtSearch.
        /// </summary>
        public CustomEntry SearchEntry => txtSearch;
        public CustomAutoCompleteEntry()
        {
            try
            {
                InitializeComponent();
                // Removing each handler before adding it keeps it from being attached twice. Only
                // this constructor subscribes Focused, so CommandSearchTextFocused fires only for
                // views built this way.
                collectionView.SelectionChanged -= CollectionView_SelectionChanged;
                collectionView.SelectionChanged += CollectionView_SelectionChanged;
                txtSearch.TextChanged -= this.TxtSearch_TextChanged;
                txtSearch.TextChanged += TxtSearch_TextChanged;
                txtSearch.Completed -= this.TxtSearch_Completed;
                txtSearch.Completed += TxtSearch_Completed;
                this.txtSearch.Focused -= this.TxtSearch_Focused;
                this.txtSearch.Focused += this.TxtSearch_Focused;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        public CustomAutoCompleteEntry(ViewModelBase callerViewModel, IEnumerable<BaseModel> dataSource, string displayMemberPath, DataTemplate dataTemplate = null)
        {
            try
            {
                InitializeComponent();
                // Set before SetDataSource, whose queued callback reads DisplayMemberPath to fill
                // PickerDisplayText.
                DisplayMemberPath = displayMemberPath;
                if (dataTemplate == null)
                {
                    // The default item template shows PickerDisplayText in a padded label, which
                    // is the text SetDataSource computed.
                    dataTemplate = new DataTemplate(() =>
                    {
                        Label lbl = new Label()
                        {
                            VerticalOptions = LayoutOptions.Center,
                        };
                        lbl.SetBinding(Label.TextProperty, "PickerDisplayText");
                        Grid grid = new Grid()
                        {
                            Padding = new Thickness(6, 12)
                        };
                        grid.Children.Add(lbl);
                        return grid;
                    });
                }
                DataTemplate = dataTemplate;
                // DataTemplateProperty has no change callback, so only this copy puts a template
                // on the collection view. Setting DataTemplate later does not change the item
                // template.
                collectionView.ItemTemplate = this.DataTemplate;
                SetDataSource(dataSource);
                CallerViewModel = callerViewModel;
                // Bindings inside the view resolve against the caller's view model.
                this.BindingContext = callerViewModel;
                collectionView.SelectionChanged -= CollectionView_SelectionChanged;
                collectionView.SelectionChanged += CollectionView_SelectionChanged;
                txtSearch.TextChanged -= this.TxtSearch_TextChanged;
                txtSearch.TextChanged += TxtSearch_TextChanged;
                txtSearch.Completed -= this.TxtSearch_Completed;
                txtSearch.Completed += TxtSearch_Completed;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Does nothing unless a caller view model exists. Otherwise it matches the trimmed entry
        /// text against each item's trimmed PickerDisplayText, ignoring case. For example, "  apple
        /// " matches an item showing "Apple ", and that item is returned. With no match, the plain
        /// string "apple" is returned. If no data has been set yet, or the entry text is null, the
        /// lookup throws and the catch handles it.
        /// </summary>
        private async void TxtSearch_Completed(object sender, EventArgs e)
        {
            try
            {
                if (CallerViewModel != null)
                {
                    string search = txtSearch.Text.Trim();
                    var des = DataSource.Where(x => x.PickerDisplayText.Trim().ToUpper() == search.ToUpper()).FirstOrDefault();
                    if (des != null)
                        await CallerViewModel.NavigationService.GoBackAsync(des, true);
                    else
                        await CallerViewModel.NavigationService.GoBackAsync(search, true); //being used for creating new entry and return back to caller page
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Work is queued on the main thread, so this returns before DataSource changes. The outer
        /// catch covers only errors in queueing the work, and null input is ignored once the
        /// callback runs.
        /// </summary>
        public void SetDataSource(IEnumerable<BaseModel> dataSource)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (dataSource != null)
                        {
                            // Writes each item's DisplayMemberPath value into PickerDisplayText, which
                            // the default template, the filter and the Completed match all read. This
                            // changes the caller's own objects. A wrong path, or a null value on any
                            // item, gives empty text; any other error is handled inside the callback.
                            dataSource = dataSource.Select(x => { x.PickerDisplayText = x.GetType().GetProperty(DisplayMemberPath)?.GetValue(x, null)?.ToString() ?? string.Empty; return x; }).ToList();
                            // The stored list is a new list, though its items are the caller's
                            // objects. Filtering then applies the current SearchText to the fresh
                            // data.
                            this.DataSource = dataSource.ToList();
                            collectionView.ItemsSource = DataSource;
                            FilterSearchData();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// The command receives the new text before the list is filtered. Filtering reads the
        /// SearchText property, not the entry's text.
        /// </summary>
        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (CommandTextChanged != null && CommandTextChanged.CanExecute(e.NewTextValue))
                {
                    CommandTextChanged.Execute(e.NewTextValue);
                }
                FilterSearchData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Acts only in Single selection mode, and only on the first selected item. Multiple or no
        /// selection mode is ignored.
        /// </summary>
        private async void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (collectionView.SelectionMode == SelectionMode.Single && e.CurrentSelection != null && e.CurrentSelection.Count > 0)
                {
                    var selectedObject = e.CurrentSelection[0];
                    if (CallerViewModel != null)
                        await CallerViewModel.NavigationService.GoBackAsync(selectedObject, true);
                    else
                    {
                        if (CommandItemSelected != null && CommandItemSelected.CanExecute(selectedObject))
                        {
                            CommandItemSelected.Execute(selectedObject);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Executes the focus command with a null parameter. Exceptions are logged and then
        /// rethrown from the event handler.
        /// </summary>
        private void TxtSearch_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                if (CommandSearchTextFocused != null && CommandSearchTextFocused.CanExecute(null))
                {
                    CommandSearchTextFocused.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        private void FilterSearchData()
        {
            try
            {
                //perform all necessary checks before starting the process
                if (DataSource == null)
                    return;
                // A null, empty or whitespace-only SearchText shows the whole list.
                if (string.IsNullOrWhiteSpace(SearchText))
                {
                    collectionView.ItemsSource = DataSource;
                    return;
                }
                else
                {
                    // Case-insensitive substring match. For example, SearchText "an" keeps
                    // "Banana" and "ANT". PickerDisplayText is never null here, because
                    // SetDataSource replaces a null value with empty text.
                    collectionView.ItemsSource = DataSource.Where(p => p.PickerDisplayText.ToLower().Contains(SearchText.ToLower())).ToList();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        /// <summary>
        /// OnItemsSourceChanged is the only callback among these properties. Changing any other
        /// property does not refresh the view on its own.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(CustomAutoCompleteEntry), propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty DataTemplateProperty = BindableProperty.Create("DataTemplate", typeof(DataTemplate), typeof(CustomAutoCompleteEntry));
        public static readonly BindableProperty CommandItemSelectedProperty = BindableProperty.Create("CommandItemSelected", typeof(System.Windows.Input.ICommand), typeof(CustomAutoCompleteEntry));
        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Create("DisplayMemberPath", typeof(string), typeof(CustomAutoCompleteEntry));
        /// <summary>
        /// Defaults to an empty string, so the filter shows every item until this property is set.
        /// </summary>
        public static readonly BindableProperty SearchTextProperty = BindableProperty.Create("SearchText", typeof(string), typeof(CustomAutoCompleteEntry), string.Empty);
        public static readonly BindableProperty CommandSearchTextFocusedProperty = BindableProperty.Create("CommandSearchTextFocused", typeof(System.Windows.Input.ICommand), typeof(CustomAutoCompleteEntry));
        public static readonly BindableProperty CommandTextChangedProperty = BindableProperty.Create("CommandTextChanged", typeof(System.Windows.Input.ICommand), typeof(CustomAutoCompleteEntry));
    }
}
