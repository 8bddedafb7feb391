using System;

namespace Gartevik.Models
{
    /// <summary>
    /// Answer to an OTP request. After generating, OTPObject holds the code's GUID; after a
    /// successful validation, ConsumerGUID is the account of the email (null when none has it)
    /// and OTP_GUID the verified code.
    /// </summary>
    public class OTPResult
    {
        public bool IsSuccessful { get; set; }
        public bool? IsExpired { get; set; }
        public OTPModel OTPObject { get; set; }
        public string Email { get; set; }
        public Guid? ConsumerGUID { get; set; }
        public Guid? OTP_GUID { get; set; }
    }
}
