using System;

namespace Gartevik.Models
{
    /// <summary>
    /// A PIN change, posted to api/Consumer/ChangePassword with the PINs encrypted. In recovery
    /// mode (forgotten PIN) there is no current PIN: the verified OTP stands in for it and the
    /// request is sent without a token.
    /// </summary>
    public class ConsumerChangePasswordParameter
    {
        public Guid ConsumerGUID { get; set; }
        public string CurrentPasswordEnc { get; set; }
        public string NewPasswordEnc { get; set; }
        public bool IsRecoveryMode { get; set; }
        public Guid? OTP_GUID { get; set; }
    }
}
