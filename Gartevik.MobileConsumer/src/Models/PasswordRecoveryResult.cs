namespace Gartevik.Models
{
    /// <summary>
    /// The server's answer to a password recovery request; no member of it is read.
    /// </summary>
    public class PasswordRecoveryResult
    {
    }
}
