using System.Diagnostics.CodeAnalysis;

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
        /// The error code is folded into the message text, and no separate property keeps it.
        /// </summary>
        public InvalidUserCatalogContextTokenException(string errorCode, string message)
            :base($"ErrorCode : {errorCode} - Message {message}")
        {
        }
    }
}
