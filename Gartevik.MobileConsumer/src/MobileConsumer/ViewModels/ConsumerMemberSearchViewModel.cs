/*
 * Backs a member search page. Each run of the search-text command queries members once the text
 * has at least three characters. Choosing a result returns it to the previous page, and the
 * non-member entry returns a new member holding just the typed name. Text changes that arrive
 * while a query is running are not queued one by one: they set IsPendingDataSourceRefresh, and
 * when the running query ends it starts one more search with whatever text is current then.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class ConsumerMemberSearchViewModel : ViewModelBase
    {
        private string _searchText;
        private ConsumerMember _selectedItem;
        private ObservableCollection<ConsumerMember> _dataSource;
        private bool _isLoadingDataSource = false;
        private readonly IConsumerMemberService ConsumerMemberService;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }
        public ConsumerMember SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }
        public ObservableCollection<ConsumerMember> DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                OnPropertyChanged(nameof(DataSource));
            }
        }
        public bool IsLoadingDataSource
        {
            get { return _isLoadingDataSource; }
            set
            {
                _isLoadingDataSource = value;
                OnPropertyChanged(nameof(IsLoadingDataSource));
            }
        }
        /// <summary>
        /// Set when the text changes during a running query; cleared and acted on in the finally
        /// block of OnSearchTextChanged.
        /// </summary>
        public bool IsPendingDataSourceRefresh {get; set;}

        /// <summary>
        /// Turned on only when the last completed search found no member whose name equals the
        /// text, ignoring case, so the typed name can be offered as a non-member.
        /// </summary>
        private bool _isFreeMemberVisible;
        public bool IsFreeMemberVisible
        {
            get { return _isFreeMemberVisible; }
            set
            {
                _isFreeMemberVisible = value;
                OnPropertyChanged(nameof(IsFreeMemberVisible));
            }
        }

        public ICommand CommandSearchTextChanged => new Command(() => OnSearchTextChanged());
        public ICommand CommandSelectedItemChanged => new Command(() => OnSelectedItemChanged());
        public ICommand CommandNonMemberTapped => new Command(() => OnNonMemberTapped());

        public ConsumerMemberSearchViewModel(INavigationService navigationService, IConsumerMemberService consumerMemberService) : base(navigationService)
        {
            ConsumerMemberService = consumerMemberService;
            DataSource = new ObservableCollection<ConsumerMember>();
        }

        private async void OnSearchTextChanged()
        {
            if (IsLoadingDataSource) 
            {
                IsPendingDataSourceRefresh = true;
                return;
            }

            try
            {
                IsFreeMemberVisible = false;
                // Copied before the await, so the result can be checked against whatever text is
                // current afterwards.
                string _tmpSearchText = this.SearchText;
                this.IsLoadingDataSource = true;
                // Empty text clears the list, while one or two characters leave the previous
                // results showing without a query.
                if(_tmpSearchText.EmptyIfNull().Length == 0)
                    DataSource.Clear();
                if (_tmpSearchText.Length >= 3)
                {
                    var result = await ConsumerMemberService.Search(_tmpSearchText.SanitizeSearchText());
                    // Typing during the query makes its result stale, so the result is dropped.
                    // For example, a query for "ann" that ends after the text became "anna"
                    // returns here, and the pending flag set meanwhile makes the finally block
                    // search again for "anna".
                    if (_tmpSearchText!= SearchText) return;

                    if (result != null)
                    {
                        // Upper-casing both sides makes the match ignore case, so "ANNA" matches a
                        // member named "Anna" and the non-member option stays hidden.
                        if (!result.Where(x => x.Name.ToUpper() == SearchText.ToUpper()).Any())
                        {
                            IsFreeMemberVisible = true;
                        }

                        DataSource = new ObservableCollection<ConsumerMember>(result);
                    }
                    else
                    {
                        // A null result is shown as an empty list.
                        DataSource = new ObservableCollection<ConsumerMember>();
                    }
                }  

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsLoadingDataSource = false;
                if (IsPendingDataSourceRefresh)
                {
                    IsPendingDataSourceRefresh = false;
                    OnSearchTextChanged();
                }
            }
        }

        /// <summary>
        /// Returns the chosen member to the page that opened this one. IsBusy blocks a second
        /// selection while that navigation runs.
        /// </summary>
        private async void OnSelectedItemChanged()
        {
            if (IsBusy) return;
            if (SelectedItem == null) return;

            try
            {
                IsBusy = true;
                await GoBackAsync(SelectedItem);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds a member with only Name set, from the typed text, and returns it the same way as
        /// a chosen result. Empty or null text does nothing.
        /// </summary>
        private async void OnNonMemberTapped()
        {
            if (IsBusy) return;
            if(SearchText.EmptyIfNull().Length == 0) return;
            
            try
            {
                IsBusy = true;
                var result = new ConsumerMember()
                {
                    Name = SearchText
                };

                await GoBackAsync(result);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
