namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Kind of record a comment, reaction, payment request or notification refers to, written
    /// into their SystemTransactionTypeID.
    /// </summary>
    public enum SystemTransactionType
    {
        Booking = 1,
        Article = 2
    }
}
