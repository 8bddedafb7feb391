/*
 * Font icon source that takes the caller's glyph and reads the font family from the app's
 * platform-specific MaterialFontFamily resource; a lookup failure goes to ExceptionHandler and
 * leaves Glyph unset, since Glyph is assigned after FontFamily.
 */
using System;
using Xamarin.Forms;
using Gartevik.Core.Exceptions;

namespace Gartevik.MobileConsumer
{
    public class MaterialFontImageSource: FontImageSource
    {
        public MaterialFontImageSource(string glyph)
        {
            try
            {
                FontFamily = (string)(Application.Current.Resources["MaterialFontFamily"] as OnPlatform<string>);
                Glyph = glyph;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
