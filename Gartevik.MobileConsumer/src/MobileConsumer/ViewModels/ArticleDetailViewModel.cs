/*
 * Shows one article with its media, the user's like state and a paged comment list.
 * InitializeAsync accepts either an Article or an int ID, which it fetches, and both paths go
 * through LoadArticle. LoadArticle attaches media, loads the user's own reactions, publishes
 * Article and records a read. Likes, comments and deletions update local counts only after the
 * service confirms. Comments are fetched newest first, CommentsPerPage at a time. CommentsPage
 * holds the next page number, and RemainingCommentThreshold is -1 when no further page is
 * expected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models.Base;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Xamarin.Forms;
using static Gartevik.Core.Extensions.ObjectExtensions;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class ArticleDetailViewModel : ViewModelBase
    {
        #region Variables
        private Article _article;
        private bool _isCommentsVisible;
        private ObservableCollection<UserComment> _comments;
        private int _remainingCommentsThreshold;
        private bool _isRefreshingComments;
        private string _newCommentText;
        private ArticleMedia _selectedArticleMedia;

        /// <summary>
        /// Value given to RemainingCommentThreshold while more comment pages may exist.
        /// </summary>
        public const int DefaultRemainingCommentThreshold = 5;
        public const int CommentsPerPage = 50;
        #endregion

        #region Properties
        public Article Article { get { return _article; } set { _article = value; OnPropertyChanged(nameof(Article)); } }
        public ArticleMedia SelectedArticleMedia { get { return _selectedArticleMedia; } set { _selectedArticleMedia = value; OnPropertyChanged(nameof(SelectedArticleMedia)); } }
        public List<UserReaction> SelfUserReactions { get; set; }
        public bool IsCommentsVisible { get { return _isCommentsVisible; } set { _isCommentsVisible = value; OnPropertyChanged(nameof(IsCommentsVisible)); } }
        public ObservableCollection<UserComment> Comments { get { return _comments; } set { _comments = value; OnPropertyChanged(nameof(Comments)); } }
        public int CommentsPage { get; set; }
        public int RemainingCommentThreshold { get { return _remainingCommentsThreshold; } set { _remainingCommentsThreshold = value; OnPropertyChanged(nameof(RemainingCommentThreshold)); } }
        public bool IsRefreshingComments { get { return _isRefreshingComments; } set { _isRefreshingComments = value; OnPropertyChanged(nameof(IsRefreshingComments)); } }
        public string NewCommentText { get { return _newCommentText; } set { _newCommentText = value; OnPropertyChanged(nameof(NewCommentText)); } }
        #endregion

        #region Commands
        public ICommand CommandLike => new Command(() => OnLikeTapped());
        public ICommand CommandShowHideComments => new Command(() => ShowHideComments());
        /// <summary>
        /// Loads the next page only when Comments already holds at least one full page. With 30
        /// comments it returns, because the first page was already short.
        /// </summary>
        public ICommand CommandLoadMoreComments => new Command(() =>
        {
            try
            {
                if (Comments == null || Comments.Count == 0)
                    return;
                else if (Comments.Count < ArticleDetailViewModel.CommentsPerPage)
                    return;

                RefreshComments();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        });
        public ICommand CommandSubmitComment => new Command(() => SubmitComment());
        public ICommand CommandDeleteComment => new Command<UserComment>((param) => DeleteComment(param));
        #endregion

        #region Services
        public IUserReactionService UserReactionService { get; }
        public IUserCommentService UserCommentService { get; }
        #endregion

        #region Constructor
        public ArticleDetailViewModel(INavigationService navigationService, IUserReactionService userReactionService, IUserCommentService userCommentService) : base(navigationService)
        {
            UserReactionService = userReactionService;
            UserCommentService = userCommentService;
            // Comments stays null and the threshold stays at -1 until LoadArticle or a forced
            // refresh sets them.
            Comments = null;
            RemainingCommentThreshold = -1;
        }
        #endregion

        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                await base.InitializeAsync(navigationData);

                // An Article passed in is used as is; its media and reactions are still fetched.
                if (navigationData is Models.Article article)
                    LoadArticle(article);

                if (navigationData is int id)
                {
                    try
                    {
                        CoreMessageDialog.ShowLoading();
                        article = await ViewModelLocator.Resolve<IGenericService>().GetItemLiveAsync<Models.Article>(id);
                    }
                    catch (Exception innerException) { CoreMessageDialog.HideLoading(); throw innerException; }

                    if (article != null)
                        LoadArticle(article);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        public override async Task GoBackAsync(object parameter = null, bool isAnimated = true)
        {
            try
            {
                // While comments are visible, back closes the comments view instead of leaving the
                // page.
                if (IsCommentsVisible)
                {
                    ShowHideComments();
                    return;
                }

                await base.GoBackAsync(parameter, isAnimated);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        /// <summary>
        /// Fills the article before assigning Article, so bindings see media and IsSelfLiked
        /// together. Example reaction query for article 7 and consumer 42:
        /// "(TransactionID:equals:7):and:(SystemTransactionTypeID:equals:&lt;Article&gt;):and:(CreatedBy:equals:42)".
        /// </summary>
        private async void LoadArticle(Models.Article article)
        {
            try
            {
                IsLoading = true;
                Comments = new ObservableCollection<UserComment>();

                string query = $"{nameof(Models.ArticleMedia.ArticleID)}:equals:{article.ID}";
                var articleMedia = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<Models.ArticleMedia>(query, -1);
                article.ArticleMedias = articleMedia;

                query = $"({nameof(UserReaction.TransactionID)}:equals:{article.ID})" +
                         $":and:({nameof(UserReaction.SystemTransactionTypeID)}:equals:{(int)SystemTransactionType.Article})" +
                         $":and:({nameof(UserReaction.CreatedBy)}:equals:{App.SettingsService.ConsumerID})";
                var userReactions = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<Models.UserReaction>(query, -1);
                SelfUserReactions = userReactions;

                // If the reaction search returns null, IsSelfLiked keeps its incoming value and
                // OnLikeTapped ignores taps.
                if (SelfUserReactions != null)
                    article.IsSelfLiked = userReactions.Any(x => x.SystemUserReactionTypeID == (int)SystemUserReactionType.Like);

                Article = article;

                // A media item is preselected only when there are at least two.
                if (article.ArticleMedias.Count > 1)
                    SelectedArticleMedia = article.ArticleMedias.FirstOrDefault();

                Read();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally { IsLoading = false; }
        }

        /// <summary>
        /// Toggles the like. An existing Like reaction is deleted, otherwise a new one is inserted.
        /// The local list, flag and TotalLikes change only after the server responds with success.
        /// </summary>
        private async void OnLikeTapped()
        {
            if (IsBusy || SelfUserReactions == null)
                return;

            try
            {
                IsBusy = true;

                var likeReaction = SelfUserReactions.Where(x => x.SystemUserReactionTypeID == (int)SystemUserReactionType.Like).FirstOrDefault();

                if (likeReaction != null)
                {
                    var response = await UserReactionService.Delete(likeReaction.GUID);

                    if (response != null && response.IsDeleted)
                    {
                        SelfUserReactions.Remove(likeReaction);
                        Article.IsSelfLiked = false;
                        Article.TotalLikes -= 1;
                    }
                }
                else
                {
                    var newReaction = new UserReaction
                    {
                        TransactionID = Article.ID,
                        SystemTransactionTypeID = (int)SystemTransactionType.Article,
                        SystemUserReactionTypeID = (int)SystemUserReactionType.Like,
                    };
                    var response = await UserReactionService.InsertOrUpdate(newReaction);

                    if (response != null)
                    {
                        SelfUserReactions.Add(response);
                        Article.IsSelfLiked = true;
                        Article.TotalLikes += 1;
                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally { IsBusy = false; }
        }

        /// <summary>
        /// Loads the first page only when opening. IsCommentsVisible is not changed here; the
        /// toggle is left to whoever handles the message.
        /// </summary>
        private void ShowHideComments()
        {
            try
            {
                if (!IsCommentsVisible)
                    RefreshComments(true);

                MessagingCenter.Send(this, "ShowHideComments");
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        /// <summary>
        /// The IsRefreshingComments guard drops calls that overlap a running fetch.
        /// </summary>
        public async void RefreshComments(bool forceRefresh = false)
        {
            if (IsRefreshingComments)
                return;

            try
            {
                IsRefreshingComments = true;

                // A forced refresh restarts at page 1 with an empty list and paging disabled until
                // the result arrives.
                if (forceRefresh)
                {
                    CommentsPage = 1;
                    RemainingCommentThreshold = -1;
                    Comments = new ObservableCollection<UserComment>();
                }

                // Includes approved comments plus the current user's own comments, whether
                // approved or not, so a user's unapproved comment still shows to that user.
                string query = $"{nameof(UserComment.TransactionID)}:equals:{Article.ID}" +
                         $":and:{nameof(UserComment.SystemTransactionTypeID)}:equals:{(int)SystemTransactionType.Article}" +
                         $":and:({nameof(UserComment.IsApproved)}:equals:{1}" +
                         $":or:{nameof(UserComment.CreatedBy)}:equals:{App.SettingsService.ConsumerID})";
                var userComments = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<UserComment>(query, CommentsPerPage, CommentsPage, "", nameof(UserComment.ID), ApiSortOrder.DESC);

                if (userComments != null)
                {
                    // A short page means the end was reached. With 50 per page, 50 results set the
                    // threshold to 5 and 12 results set it to -1.
                    if (userComments.Count < ArticleDetailViewModel.CommentsPerPage)
                        RemainingCommentThreshold = -1;
                    else
                        RemainingCommentThreshold = DefaultRemainingCommentThreshold;

                    // The page number advances only when a result arrived, so a failed fetch is
                    // retried on the same page.
                    CommentsPage += 1;

                    foreach (var newComment in userComments)
                    {
                        Comments.AddOrReplace(newComment);
                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally { IsBusy = false; IsRefreshingComments = false; }
        }

        private async void SubmitComment()
        {
            // Null or empty text is rejected, but whitespace-only text is still sent.
            if (IsBusy || NewCommentText.EmptyIfNull() == "")
                return;

            try
            {
                IsLoading = true;

                var newComment = new UserComment
                {
                    Text = NewCommentText,
                    SystemTransactionTypeID = (int)SystemTransactionType.Article,
                    TransactionID = Article.ID,
                };
                var response = await UserCommentService.InsertOrUpdate(newComment);

                if (response != null)
                {
                    NewCommentText = string.Empty;
                    // Inserted at the top to match the newest-first order of the fetched pages.
                    Comments.Insert(0, response);
                    Article.TotalComments += 1;
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally { IsLoading = false; }
        }

        /// <summary>
        /// Asks for confirmation first. The comment is removed and TotalComments decremented only
        /// after the server reports the deletion.
        /// </summary>
        private async void DeleteComment(UserComment param)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                var confirmed = await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_ConfirmDeleteComment"), "", Translator.Translate("Yes"), Translator.Translate("Cancel"));

                if (confirmed)
                {
                    IsLoading = true;

                    var response = await UserCommentService.Delete(param.GUID);

                    if (response != null && response.IsDeleted)
                    {
                        Comments.Remove(param);
                        Article.TotalComments -= 1;
                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally { IsLoading = false; }
        }

        /// <summary>
        /// Records that the current user read Article. Any exception is discarded, so a failed
        /// record never reaches the handler or the user.
        /// </summary>
        private async void Read()
        {
            try
            {
                await ViewModelLocator.Resolve<IUserArticleReadService>().Insert(new UserArticleRead
                {
                    ArticleID = Article.ID,
                });
            }
            catch { }
        }
    }
}
