/*
 * Image view that takes all its caching image behaviour from CachedImage, unchanged.
 */
using Xamarin.Forms;

namespace Gartevik.Controls
{
    public class CustomImage : FFImageLoading.Forms.CachedImage
    {
        public CustomImage()
        {
        }
    }
}
