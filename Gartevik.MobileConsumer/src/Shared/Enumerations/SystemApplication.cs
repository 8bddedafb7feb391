namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Application a record comes from. The consumer app is 5: the value the request header
    /// SystemApplicationID and ConsumerSession carry.
    /// </summary>
    public enum SystemApplication
    {
        BackOffice = 1,
        MobileConsumer = 5
    }
}
