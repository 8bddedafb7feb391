namespace Gartevik.Core.Services
{
    /// <summary>
    /// Colours the device's status bar (implemented by the platform project).
    /// </summary>
    public interface IStatusBarStyleManager
    {
        /// <summary>
        /// Sets the bar to the colour given as hex text, e.g. "#FF2196F3".
        /// </summary>
        void SetColoredStatusBar(string hexColor);

        void SetWhiteStatusBar();

        void SetDarkTheme();

        void SetLightTheme();
    }
}
