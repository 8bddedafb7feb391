namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Accounting type of a payment request: an amount the consumer owes.
    /// </summary>
    public enum SystemAccountingTransactionType
    {
        System_DUE = 1
    }
}
