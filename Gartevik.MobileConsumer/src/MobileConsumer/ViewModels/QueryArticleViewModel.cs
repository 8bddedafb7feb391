using System;
using System.Collections.ObjectModel;
using Gartevik.Core.Base;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;
using Gartevik.Core.Extensions;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class QueryArticleViewModel : ViewModelBase
    {
        #region Public Varibles

        /// <summary>
        /// The number of items to bring per page
        /// </summary>
        public const int PerPage = 20;

        /// <summary>
        /// The default remaining items threshold to execute a fetch next data operation
        /// </summary>
        public const int DefaultRemainingItemsThreshold = 5;

        public bool IsPro { get; set; }
        #endregion

        private ObservableCollection<Article> _articles;

        /// <summary>
        /// Gets or sets the articles.
        /// </summary>
        /// <value>The articles.</value>
        public ObservableCollection<Article> Articles
        {
            get
            {
                return _articles;
            }
            set
            {
                _articles = value;
                OnPropertyChanged(nameof(Articles));
            }
        }

        /// <summary>
        /// Gets or sets the current page of article data fetched from the backend API
        /// </summary>
        public int ArticlePage { get; set; }

        private int _remainingItemsThreshold;
        /// <summary>
        /// Gets or sets the remaining items threshold that triggers fetching the next page
        /// </summary>
        public int RemainingItemsThreshold
        {
            get => _remainingItemsThreshold;
            set
            {
                _remainingItemsThreshold = value;
                OnPropertyChanged(nameof(RemainingItemsThreshold));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading articles.
        /// </summary>
        /// <value><c>true</c> if this instance is loading articles; otherwise, <c>false</c>.</value>
        public bool IsLoadingArticle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading search results.
        /// </summary>
        /// <value><c>true</c> if this instance is loading search results; otherwise, <c>false</c>.</value>
        public bool IsLoadingSearch { get; set; }

        private bool _isFilterPaneVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is filter pane visible.
        /// </summary>
        /// <value><c>true</c> if this instance is filter pane visible; otherwise, <c>false</c>.</value>
        public bool IsFilterPaneVisible
        {
            get => _isFilterPaneVisible;
            set
            {
                _isFilterPaneVisible = value;
                OnPropertyChanged(nameof(IsFilterPaneVisible));
            }
        }

        private string _searchText;

        private bool _refreshPending;

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Gets the command when an article is selected.
        /// </summary>
        /// <value>The command article selected.</value>
        public System.Windows.Input.ICommand CommandArticleSelected =>
               new Xamarin.Forms.Command<Article>((param) =>
               {
                   OnArticleSelected(param);
               });

        /// <summary>
        /// Gets the command called to load date from remote api to update UI accordingly
        /// </summary>
        public System.Windows.Input.ICommand CommandLoadData => new Xamarin.Forms.Command(() => LoadData(forceRefresh: false));

        /// <summary>
        /// Gets the command when the filter toolbar item is clicked
        /// </summary>
        public System.Windows.Input.ICommand CommandToolbarFilter => new Xamarin.Forms.Command(() => IsFilterPaneVisible = !IsFilterPaneVisible);

        /// <summary>
        /// Gets the command when search bar text is changed or cleared.
        /// </summary>
        public System.Windows.Input.ICommand CommandSearchTextChanged => new Xamarin.Forms.Command(() => OnSearchTextChanged());

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        public QueryArticleViewModel(INavigationService navigationService) : base(navigationService)
        {
            try
            {
                // -1 keeps incremental loading off until the first page shows that more items may
                // exist.
                RemainingItemsThreshold = -1;
                IsPro = false;
            }
            catch (Exception er)
            {
                Core.Exceptions.ExceptionHandler.HandleException(er);
            }
        }

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();
                // Every appearance rebuilds the list from page one, so the scroll position is lost
                // on return.
                LoadData(forceRefresh: true);
            }
            catch (Exception er)
            {
                Core.Exceptions.ExceptionHandler.HandleException(er);
            }
        }

        public async void LoadData(bool forceRefresh)
        {
            if (IsLoadingArticle)
            {
                if (forceRefresh)
                {
                    _refreshPending = true;
                }
                return;
            }
            try
            {
                IsBusy = true;
                IsLoadingArticle = true;
                string criteria = $"({nameof(Article.ArticleStatusID)}:equals:{(int)ArticleStatus.Posted})";
                if (!string.IsNullOrEmpty(SearchText))
                {
                    // The search text has its quotes doubled and is URL-encoded, and "%25" is the
                    // URL-encoded "%". It matches on the title only.
                    criteria += $":and:({nameof(Article.Title)}:like:'%25{Uri.EscapeDataString(SearchText.SanitizeSearchText())}%25')";
                }
                if (forceRefresh)
                {
                    ArticlePage = 1;
                    RemainingItemsThreshold = -1;
                    Articles = new ObservableCollection<Article>();
                }
                var result = await (ViewModelLocator.Resolve<IGenericService>()).GetItemsLiveAsync_Search<Article>(criteria, per_page: PerPage, page: ArticlePage, null, sort_by: nameof(Article.PublishDateTime), sort_order: ApiSortOrder.DESC);
                if (result != null)
                {
                    // Check for threshold
                    // Items returned are less than number allowed per fetch
                    if (result.Count < PerPage)
                    {
                        // Stop next data fetch
                        RemainingItemsThreshold = -1;
                    }
                    else
                    {
                        // Enable next data fetch
                        RemainingItemsThreshold = DefaultRemainingItemsThreshold;
                    }
                    ArticlePage++;
                    foreach (var item in result)
                    {
                        // Items go in through AddOrReplace and not Add, so a repeated article can
                        // update its existing entry and not be listed twice.
                        Articles.AddOrReplace(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
                IsLoadingArticle = false;
                if (_refreshPending)
                {
                    _refreshPending = false;
                    LoadData(forceRefresh: true);
                }
            }

        }

        /// <summary>
        /// Method called when an article is selected
        /// </summary>
        /// <param name="param">Parameter.</param>
        async void OnArticleSelected(Article param)
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                await this.NavigateToAsync<ArticleDetailViewModel>(param);
            }
            catch (Exception er)
            {
                Core.Exceptions.ExceptionHandler.HandleException(er);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnSearchTextChanged()
        {
            try
            {
                // Every change, including a clear, restarts from page one. A change made while a
                // load is running is queued by LoadData and runs once that load ends.
                LoadData(forceRefresh: true);
            }
            catch (Exception er)
            {
                Core.Exceptions.ExceptionHandler.HandleException(er);
            }
        }
    }
}
