using System;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Sdk.GreenBox.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class RefreshTokenInvalidGrantException : Exception
    {
        /// <summary>
        /// No throwing code appears here; this type stands apart from the renewal failure type.
        /// </summary>
        public RefreshTokenInvalidGrantException()
        {
        }

        public RefreshTokenInvalidGrantException(string message) : base(message)
        {
        }

        public RefreshTokenInvalidGrantException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
