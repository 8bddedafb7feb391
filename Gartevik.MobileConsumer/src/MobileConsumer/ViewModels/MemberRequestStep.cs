namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// Steps of the member request, in order; the value is MemberRequestViewModel's
    /// CurrentMemberRequestStep index.
    /// </summary>
    public enum MemberRequestStep
    {
        Account = 0,
        OTP = 1,
        Profile = 2,
        Membership = 3
    }
}
