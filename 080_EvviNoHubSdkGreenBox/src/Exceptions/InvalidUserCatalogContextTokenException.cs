using System;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Sdk.GreenBox.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InvalidUserCatalogContextTokenException : Exception
    {
        public InvalidUserCatalogContextTokenException()
        {
        }

        public InvalidUserCatalogContextTokenException(string message) : base(message)
        {
        }

        public InvalidUserCatalogContextTokenException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Builds the message "ErrorCode : {errorCode} - Message {message}".
        /// </summary>
        public InvalidUserCatalogContextTokenException(string errorCode, string message) : base($"ErrorCode : {errorCode} - Message {message}")
        {
        }
    }
}
