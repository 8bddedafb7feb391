namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Accounting type of a wallet. Credit is 2: the home screen filters the credit wallet with
    /// that literal.
    /// </summary>
    public enum SystemAccountingTransactionTypes
    {
        Credit = 2
    }
}
