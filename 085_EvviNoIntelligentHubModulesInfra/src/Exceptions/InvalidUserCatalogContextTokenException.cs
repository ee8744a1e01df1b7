/*
 * Exception type with the standard constructors and two that format a message: one from an
 * HttpError with the calling member's name, and one from a separate error code and text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InvalidUserCatalogContextTokenException : Exception
    {
        public InvalidUserCatalogContextTokenException()
        {
        }

        public InvalidUserCatalogContextTokenException(string message)
            : base(message)
        {
        }

        public InvalidUserCatalogContextTokenException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Thrown from Refresh with Code E1 and Message expired, this reads "Refresh ~ E1:expired".
        /// </summary>
        public InvalidUserCatalogContextTokenException(HttpError error, [CallerMemberName] string method = "")
            : base($"{method} ~ {error.Code}:{error.Message}")
        {
        }

        /// <summary>
        /// Code E1 with text bad gives "ErrorCode : E1 - Message bad".
        /// </summary>
        public InvalidUserCatalogContextTokenException(string errorCode, string message)
            :base($"ErrorCode : {errorCode} - Message {message}")
        {
        }
    }
}
