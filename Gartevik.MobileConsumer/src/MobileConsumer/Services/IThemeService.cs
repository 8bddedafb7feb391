using System.Collections.Generic;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The app's colour themes: the stored one is loaded at start, and the next one applied on
    /// request.
    /// </summary>
    public interface IThemeService
    {
        List<Theme> Themes { get; set; }
        List<Theme> GetAllThemes();
        void LoadCurrentTheme();
        void ApplyNextTheme();
    }
}
