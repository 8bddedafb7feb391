namespace Gartevik.Shared
{
    /// <summary>
    /// Constants shared by the app and the API.
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>
        /// Operators of the search criteria grammar, e.g. "TenantOutletID:equals:5".
        /// </summary>
        public static class FilterOperation
        {
            public const string SearchDelimeter_Equals = ":equals:";
        }
    }
}
