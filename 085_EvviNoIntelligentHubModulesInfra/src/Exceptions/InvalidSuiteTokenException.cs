/*
 * Exception type with the standard constructors plus one that builds its message from an
 * HttpError's code and message, prefixed by the name of the calling member.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InvalidSuiteTokenException : Exception
    {
        public InvalidSuiteTokenException()
        {
        }

        public InvalidSuiteTokenException(string message)
            : base(message)
        {
        }

        public InvalidSuiteTokenException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// CallerMemberName fills method, so an error with Code E1 and Message expired, thrown from
        /// Refresh, reads "Refresh ~ E1:expired".
        /// </summary>
        public InvalidSuiteTokenException(HttpError error, [CallerMemberName] string method = "")
            : base($"{method} ~ {error.Code}:{error.Message}")
        {
        }
    }
}
