/*
 * Validation rule that passes only strings containing at least one non-whitespace character. Null
 * and any non-string value fail.
 */
using System;
using Gartevik.Core.Exceptions;

namespace Gartevik.Core.Validations
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; } = "";

        public bool Check(T value)
        {
            try
            {
                if (value != null)
                {
                    if(value is string s)
                    {
                        // Whitespace-only text such as "   " fails as well.
                        return !string.IsNullOrWhiteSpace(s);
                    }
                }
            }
            catch (Exception ex)
            {
                Exceptions.ExceptionHandler.HandleException(ex);
            }

            return false;
        }
    }
}
