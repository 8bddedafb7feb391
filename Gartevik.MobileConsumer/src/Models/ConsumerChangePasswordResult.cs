namespace Gartevik.Models
{
    /// <summary>
    /// Outcome of a PIN change; IsCurrentPasswordInvalid gives the reason when IsSuccessful is
    /// false.
    /// </summary>
    public class ConsumerChangePasswordResult
    {
        public bool IsSuccessful { get; set; }
        public bool IsCurrentPasswordInvalid { get; set; }
    }
}
