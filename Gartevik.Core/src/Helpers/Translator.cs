using System;
using Gartevik.Core.Extensions;
using Gartevik.Core.Resources;

namespace Gartevik.Core.Helpers
{
    /// <summary>
    /// Looks up AppResources text by key from code, the same way the XAML Translate extension does
    /// (device culture, and "KEY_NotProvided" for a key that has no text). Call it as
    /// Translator.Translate("Key") or "Key".Translate().
    /// </summary>
    public static class Translator
    {
        public static string Translate(this string key)
        {
            try
            {
                return (string)new TranslateExtension { Text = key }.ProvideValue(null);
            }
            catch (Exception)
            {
                // Without the platform culture (ILocalizeCulture not registered), the current UI
                // culture is used. No logging here: the exception handler itself translates.
                if (key == null)
                {
                    return string.Empty;
                }
                return AppResources.ResourceManager.GetString(key) ?? key + "_NotProvided";
            }
        }
    }
}
