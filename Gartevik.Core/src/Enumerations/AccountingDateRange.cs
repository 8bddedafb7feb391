namespace Gartevik.Core.Enumerations
{
    /// <summary>
    /// Period of an accounting query: this month, last month, or dates the user picks.
    /// </summary>
    public enum AccountingDateRange
    {
        ThisMonth,
        LastMonth,
        Custom
    }
}
