namespace Gartevik.Models
{
    /// <summary>
    /// Outcome of an account deletion request: IsPendingDelete when one is already waiting,
    /// InvalidMessage (an error code) otherwise when IsValid is false.
    /// </summary>
    public class ConsumerMemberDelete_InsertResult
    {
        public bool IsValid { get; set; }
        public bool IsPendingDelete { get; set; }
        public string InvalidMessage { get; set; }
    }
}
