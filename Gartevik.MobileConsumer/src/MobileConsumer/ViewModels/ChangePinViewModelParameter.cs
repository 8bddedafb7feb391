using System;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// Opens the PIN change for a consumer: from the profile (the current PIN is asked for), or in
    /// recovery mode after a forgotten PIN, with the OTP that verified the consumer's email.
    /// </summary>
    public class ChangePinViewModelParameter
    {
        public bool IsRecoveryMode { get; set; }
        public Consumer Consumer { get; set; }
        public Guid? OTP_GUID { get; set; }
    }
}
