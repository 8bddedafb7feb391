/*
 * Records one read of an article, identified by ArticleID, alongside the base table model's
 * fields.
 */
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    public class UserArticleRead : BaseModelTable
    {
        public int ArticleID { get; set; }
    }
}
