namespace Gartevik.Models
{
    /// <summary>
    /// Outcome of a profile update, with the saved profile when IsSuccess is true.
    /// </summary>
    public class ConsumerUpdateProfileResult
    {
        public bool IsSuccess { get; set; }
        public bool IsEmailDuplicate { get; set; }
        public bool IsMobileDuplicate { get; set; }
        public Consumer Consumer { get; set; }
    }
}
