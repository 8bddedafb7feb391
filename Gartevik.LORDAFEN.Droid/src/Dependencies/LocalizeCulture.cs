using Java.Util;
using System;
using System.Globalization;
using System.Threading;
using Gartevik.Core.Services;

namespace Gartevik.LORDAFEN.Droid.Dependencies
{
    public class LocalizeCulture : ILocalizeCulture
    {
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            Console.WriteLine("CurrentCulture set: " + ci.Name);
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            // Locale.ToString uses underscores, as in "en_US", and the Replace turns that into
            // "en-US".
            var androidLocale = Locale.Default; // Returns e.g. "en_US", has to be converted to .NET notation e.g. "en-US"
            var netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));
            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException ex)
            {
                // The fallback keeps only the language part. If .NET rejects that too, English is
                // used.
                try
                {
                    // Android locale not valid .NET culture (eg. "en-ES" : English in Spain)
                    // fallback to first characters, in this case "en"
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(netLanguage));
                    Console.WriteLine(netLanguage + " failed, trying " + fallback + " (" + ex.Message + ")");
                    ci = new CultureInfo(fallback);
                }
                catch (CultureNotFoundException ex2)
                {
                    // Android language not valid .NET culture, falling back to English
                    Console.WriteLine(netLanguage + " couldn't be set, using 'en' (" + ex2.Message + ")");
                    ci = new CultureInfo("en");
                }

            }

            return ci;
        }

        string AndroidToDotnetLanguage(string androidLanguage)
        {
            Console.WriteLine("Android Language:" + androidLanguage);

            var netLanguage = androidLanguage;

            // Android still reports the legacy "in" code for Indonesian, which .NET knows as "id".
            switch (androidLanguage)
            {
                case "in-ID":      // Indonesian workaround
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH": // correct code for .NET Swiss German not supported
                    netLanguage = "de-CH"; // closest supported language is German
                    break;
            }
            Console.WriteLine(".NET Language/Locale:" + netLanguage);
            return netLanguage;
        }

        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            Console.WriteLine(".NET Fallback Language:" + platCulture.LanguageCode);

            var dotnetLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            switch (platCulture.LanguageCode)
            {
                // This mirrors the mapping in AndroidToDotnetLanguage so that Swiss German still
                // maps to "de-CH" on the fallback path.
                case "gsw": // correct code for .NET Swiss German not supported
                    dotnetLanguage = "de-CH"; // closest supported language is German
                    break;
            }

            Console.WriteLine(".NET Fallback Language/Locale:" + dotnetLanguage + " (application-specific)");
            return dotnetLanguage;
        }

    }
}
