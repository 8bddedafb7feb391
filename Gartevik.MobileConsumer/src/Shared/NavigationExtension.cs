namespace Gartevik.Shared
{
    /// <summary>
    /// Navigation state shared by the pages.
    /// </summary>
    public static class NavigationExtension
    {
        /// <summary>
        /// While set, a section of the booking detail that is opened is scrolled into view. Nothing
        /// in this app sets it, so it is false.
        /// </summary>
        public static bool modifyRestricted;
    }
}
