/*
 * Exception with only the three standard constructors: no arguments, a message, or a message with
 * an inner exception. It adds no data of its own.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Sdk.GreenBox.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class VidmAuthenticationException : Exception
    {
        public VidmAuthenticationException()
        {
        }

        public VidmAuthenticationException(string message) : base(message)
        {
        }

        public VidmAuthenticationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
