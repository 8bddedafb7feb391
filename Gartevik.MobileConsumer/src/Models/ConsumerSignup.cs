namespace Gartevik.Models
{
    /// <summary>
    /// A new account, posted to api/ConsumerSession/SignUp with the PIN encrypted.
    /// </summary>
    public class ConsumerSignup
    {
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
        public string PasswordEnc { get; set; }
    }
}
