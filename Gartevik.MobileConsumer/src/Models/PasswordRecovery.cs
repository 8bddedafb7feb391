namespace Gartevik.Models
{
    /// <summary>
    /// A password recovery request, posted to api/PasswordRecovery/member. Nothing in the app
    /// fills it yet: the forgotten PIN goes through the OTP and the PIN change in recovery mode.
    /// </summary>
    public class PasswordRecovery
    {
    }
}
