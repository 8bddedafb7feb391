namespace Gartevik.Shared.Helpers
{
    /// <summary>
    /// Look of this tenant's build: its themes are light, so the black logo is shown.
    /// </summary>
    public static class ApplicationData
    {
        public static bool DarkModeEnabled { get; set; } = false;
        public static bool UseWhiteLogo { get; set; } = false;
        public static bool UseBlackLogo { get; set; } = true;
    }
}
