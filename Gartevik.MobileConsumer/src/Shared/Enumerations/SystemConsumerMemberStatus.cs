namespace Gartevik.Shared.Enumerations
{
    /// <summary>
    /// Membership status of a consumer member; the member search lists active members only.
    /// </summary>
    public enum SystemConsumerMemberStatus
    {
        Active = 1
    }
}
