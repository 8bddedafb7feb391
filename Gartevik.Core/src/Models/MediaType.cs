/*
 * Tells Media whether its bytes are a photo or a video.
 */
namespace Gartevik.Core.Models
{
    public enum MediaType
    {
        Photo,
        Video
    }
}
