/*
 * GetHttpError throws this for the four suite-token error codes and for any 401 response whose
 * body matched none of the listed codes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvviNo.Hub.Sdk.GreenBox.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InvalidSuiteTokenException : Exception
    {
        public InvalidSuiteTokenException()
        {
        }

        public InvalidSuiteTokenException(string message) : base(message)
        {
        }

        public InvalidSuiteTokenException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message is built as "method ~ Code:Message", and GetHttpError passes its own name as
        /// method.
        /// </summary>
        public InvalidSuiteTokenException(HttpError error, [CallerMemberName] string method = "")
        : base($"{method} ~ {error.Code}:{error.Message}")
        {
        }
    }
}
