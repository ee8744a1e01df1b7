/*
 * Exception type with the three standard constructors and no extra state, so catch blocks can tell
 * it apart only by its type; it is excluded from coverage measurement.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InvalidBaseHandlerException : Exception
    {
        public InvalidBaseHandlerException()
        {
        }

        public InvalidBaseHandlerException(string message)
            : base(message)
        {
        }

        public InvalidBaseHandlerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
