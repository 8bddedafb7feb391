namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// How the consumer signs in, sent as ConsumerSession.SystemLoginTypeID: with the identifier
    /// and PIN typed on the login screen, or with those stored after sign-up.
    /// </summary>
    public enum SystemLoginType
    {
        Email = 1,
        UserLogin = 2
    }
}
