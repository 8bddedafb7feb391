namespace Gartevik.Core.Helpers
{
    /// <summary>
    /// Fixed texts of the core library.
    /// </summary>
    public static class CoreConstants
    {
        /// <summary>
        /// Shown when the sign-in service answers without a session.
        /// </summary>
        public const string Message_LoginFailed = "Login failed. Please check your details and try again.";
        public const string Message_LoginFailed_Title = "Login failed";
    }
}
