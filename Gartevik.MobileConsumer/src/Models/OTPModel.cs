using System;

namespace Gartevik.Models
{
    /// <summary>
    /// A one-time code request: generated for an email address (ValidateConsumerEmail asks the
    /// server to check that an account has it), then validated by its GUID with the code
    /// encrypted.
    /// </summary>
    public class OTPModel
    {
        public Guid GUID { get; set; }
        public string Email { get; set; }
        public bool ValidateConsumerEmail { get; set; }
        public string OTP_Encrypted { get; set; }
    }
}
