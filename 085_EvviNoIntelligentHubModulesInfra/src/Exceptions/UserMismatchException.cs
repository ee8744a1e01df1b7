/*
 * Exception type with the standard constructors plus one that joins a separate error code and text
 * into a single message.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class UserMismatchException : Exception
    {
        public UserMismatchException()
        {
        }

        public UserMismatchException(string message)
            : base(message)
        {
        }

        public UserMismatchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Code E1 with text bad gives "Error Code : E1, Message : bad".
        /// </summary>
        public UserMismatchException(string errorCode, string message)
            :base($"Error Code : {errorCode}, Message : {message}")
        {
        }
    }
}
