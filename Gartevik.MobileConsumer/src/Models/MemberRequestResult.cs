namespace Gartevik.Models
{
    /// <summary>
    /// Outcome of a member request: the message to show when IsValid is true, the duplicate flags
    /// otherwise.
    /// </summary>
    public class MemberRequestResult
    {
        public bool IsValid { get; set; }
        public bool IsEmailDuplicate { get; set; }
        public bool IsMobileDuplicate { get; set; }
        public string MessageTitle { get; set; }
        public string MessageContent { get; set; }
    }
}
