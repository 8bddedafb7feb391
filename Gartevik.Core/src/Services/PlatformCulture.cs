using System;

namespace Gartevik.Core.Services
{
    /// <summary>
    /// A platform locale text such as "en-US" or "en_US", split into its language and country.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
            {
                throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));
            }

            PlatformString = platformCultureString.Replace("_", "-");
            var dashIndex = PlatformString.IndexOf("-", StringComparison.Ordinal);
            if (dashIndex > 0)
            {
                LanguageCode = PlatformString.Substring(0, dashIndex);
                LocaleCode = PlatformString.Substring(dashIndex + 1);
            }
            else
            {
                LanguageCode = PlatformString;
                LocaleCode = "";
            }
        }

        public string PlatformString { get; }

        /// <summary>
        /// The language part, e.g. "en".
        /// </summary>
        public string LanguageCode { get; }

        /// <summary>
        /// The country part, e.g. "US"; empty when the text has none.
        /// </summary>
        public string LocaleCode { get; }

        public override string ToString()
        {
            return PlatformString;
        }
    }
}
