using System;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Sdk.GreenBox.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InvalidSuiteTokenException : Exception
    {
        /// <summary>
        /// Thrown by GetHttpError for suite token error codes and for any 401 reply.
        /// </summary>
        public InvalidSuiteTokenException()
        {
        }

        public InvalidSuiteTokenException(string message) : base(message)
        {
        }

        public InvalidSuiteTokenException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
