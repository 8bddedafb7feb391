// Stand-in for the Xamarin.FFImageLoading.Forms package (not served here): only the members Gartevik uses.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// The image control of Gartevik's views (the base of Gartevik.Controls.CustomImage). It is a
    /// Xamarin.Forms Image: Source, SourceProperty, Aspect and AspectProperty are the Image's own,
    /// and pictures are loaded by the Image's ImageSource (a URL string becomes a UriImageSource).
    /// </summary>
    public class CachedImage : Image
    {
        /// <summary>
        /// Asks for the picture to be decoded at the size the view is laid out at rather than at
        /// its full size. Kept as a setting only: the Image decodes as its platform does.
        /// </summary>
        public bool DownsampleToViewSize { get; set; }
    }
}
