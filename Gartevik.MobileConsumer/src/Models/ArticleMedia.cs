using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// A picture of an article.
    /// </summary>
    public class ArticleMedia : BaseModel
    {
        public int ArticleID { get; set; }
        public string MediaURL { get; set; }
    }
}
