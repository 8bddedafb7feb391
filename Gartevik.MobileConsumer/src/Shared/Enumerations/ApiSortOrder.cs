namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Sort direction of a list request. It is written into the query string by its member name
    /// (sort_order=ASC or sort_order=DESC), not by its number.
    /// </summary>
    public enum ApiSortOrder
    {
        ASC = 1,
        DESC = 2
    }
}
