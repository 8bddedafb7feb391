namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Publication status of an article. Posted is 2: the home feed filters articles with that
    /// literal.
    /// </summary>
    public enum ArticleStatus
    {
        Posted = 2
    }
}
