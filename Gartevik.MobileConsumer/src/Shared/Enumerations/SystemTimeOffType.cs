namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Kind of time off an outlet records; the app creates only the default one.
    /// </summary>
    public enum SystemTimeOffType
    {
        Default = 1
    }
}
