/*
 * Exception that can carry a content string in Content, which stays null when built with the
 * parameterless constructor.
 */
using System;

namespace Gartevik.Core.Exceptions
{
    public class ServiceAuthenticationException : Exception
    {
        public string Content { get; }

        public ServiceAuthenticationException()
        {
        }

        public ServiceAuthenticationException(string content)
        {
            Content = content;
        }       
        
    }
}
