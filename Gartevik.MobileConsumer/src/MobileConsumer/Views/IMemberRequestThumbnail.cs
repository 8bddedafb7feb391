namespace Gartevik.MobileConsumer.Views
{
    /// <summary>
    /// A tile of the member request page (membership, age group or price) that shows a tick while
    /// it is the one picked.
    /// </summary>
    public interface IMemberRequestThumbnail
    {
        bool IsSelected { get; set; }
    }
}
