/*
 * Validation rule that passes strings of four or more characters. Null and non-string values fail.
 */
using System;
using Gartevik.Core.Exceptions;

namespace Gartevik.Core.Validations
{
    public class IsPinMinimumLengthRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; } = "";

        public bool Check(T value)
        {
            try
            {
                if (value == null)
                {
                    return false;
                }

                if (value is string s)
                {
                    // Characters of any kind count: "12ab" and "    " pass, while "123" fails.
                    if(s.Length >= 4)
                    {
                        return true;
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
