using System.Globalization;

namespace Gartevik.Core.Services
{
    /// <summary>
    /// The device's language as a .NET culture (implemented by the platform project).
    /// </summary>
    public interface ILocalizeCulture
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
