using System;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// One-time codes sent by email: generated for an address, then validated by the code's GUID.
    /// </summary>
    public interface IOTPService
    {
        Task<OTPResult> Generate_OTP(OTPModel otp);
        Task<OTPResult> Validate_OTP(Guid guid, string otpClear);
    }
}
