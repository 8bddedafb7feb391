/*
 * Holds an article for the feed. Only the like flag and the two counters raise change
 * notifications, so a bound view updates when they are changed in place. The remaining properties
 * raise nothing, so they need to be set before binding.
 */
using System;
using System.Collections.Generic;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// A news article with its media, like and comment counts; IsSelfLiked tells whether the
    /// signed-in consumer likes it.
    /// </summary>
    public class Article : BaseModel
    {
        private bool _isSelfLiked;
        private int _totalLikes;
        private int _totalComments;

        public string Title { get; set; }
        public string ShortContent { get; set; }
        public string Content { get; set; }
        public string ThumbnailURL { get; set; }
        /// <summary>
        /// Compared with ArticleStatus values, where Posted is 2.
        /// </summary>
        public int ArticleStatusID { get; set; }
        public DateTimeOffset? PublishDateTime { get; set; }
        public bool IsHeadlineExpired { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null unless the incoming data supplies it.
        /// </summary>
        public List<ArticleMedia> ArticleMedias { get; set; }

        public bool IsSelfLiked
        {
            get => _isSelfLiked;
            set
            {
                _isSelfLiked = value;
                OnPropertyChanged();
            }
        }

        public int TotalLikes
        {
            get => _totalLikes;
            set
            {
                _totalLikes = value;
                OnPropertyChanged();
            }
        }

        public int TotalComments
        {
            get => _totalComments;
            set
            {
                _totalComments = value;
                OnPropertyChanged();
            }
        }
    }
}
