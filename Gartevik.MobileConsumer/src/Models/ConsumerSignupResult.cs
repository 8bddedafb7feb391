namespace Gartevik.Models
{
    /// <summary>
    /// Outcome of a sign-up; the duplicate flags give the reason when IsValid is false.
    /// </summary>
    public class ConsumerSignupResult
    {
        public bool IsValid { get; set; }
        public bool IsEmailDuplicate { get; set; }
        public bool IsMobileDuplicate { get; set; }
    }
}
