namespace Gartevik.Core.Validations
{
    /// <summary>
    /// One rule of a ValidatableObject: Check tells whether a value passes, and ValidationMessage
    /// is the error reported when it does not.
    /// </summary>
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}
