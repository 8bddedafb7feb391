namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Who may see an event, cast from Event.SystemPrivacyID; new events are public.
    /// </summary>
    public enum SystemPrivacy
    {
        Public = 1,
        Private = 2
    }
}
