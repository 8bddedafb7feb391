namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// State of a consumer session, sent as ConsumerSession.StatusID: active while signed in,
    /// completed at sign-out.
    /// </summary>
    public enum Status
    {
        Active = 1,
        Completed = 2
    }
}
