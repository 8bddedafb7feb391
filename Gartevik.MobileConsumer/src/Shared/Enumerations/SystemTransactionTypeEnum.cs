namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// The IDs of SystemTransactionType as a push notification names them: a booking, or a CMS
    /// post (article).
    /// </summary>
    public enum SystemTransactionTypeEnum
    {
        Booking = SystemTransactionType.Booking,
        CMS = SystemTransactionType.Article
    }
}
