namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Kind of reaction a consumer leaves on an article, sent as
    /// UserReaction.SystemUserReactionTypeID.
    /// </summary>
    public enum SystemUserReactionType
    {
        Like = 1
    }
}
