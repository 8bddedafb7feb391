namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Resizes a picture (implemented by the Android head).
    /// </summary>
    public interface IImageService
    {
        byte[] ResizeImage(byte[] imageData, float width, float height);
    }
}
