namespace Gartevik.Core.Validations
{
    /// <summary>
    /// Something whose value can be valid or not, whatever its type.
    /// </summary>
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
