/*
 * Validation rule that passes only a string that System.Net.Mail.MailAddress can parse. Null,
 * non-string values and unparseable text fail.
 */
using System;
using Gartevik.Core.Exceptions;

namespace Gartevik.Core.Validations
{
    public class IsEmailRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; } = "";

        public bool Check(T value)
        {
            try
            {
                if (value != null)
                {
                    if (value is string s)
                    {
                        try
                        {
                            var address = new System.Net.Mail.MailAddress(value as string);
                            return true;
                        }
                        catch
                        {
                            // Empty or malformed text makes the constructor throw, and that
                            // becomes false here.
                            return false;
                        }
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
