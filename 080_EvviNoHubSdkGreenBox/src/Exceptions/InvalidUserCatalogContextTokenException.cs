/*
 * GetHttpError throws this when the JSON error code is "userContext.invalid". The message can be
 * plain, built from a code and text, or built from an HttpError.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvviNo.Hub.Sdk.GreenBox.Models;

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
        /// For example, errorCode "a" and message "b" give "ErrorCode : a - Message b".
        /// </summary>
        public InvalidUserCatalogContextTokenException(string errorCode, string message) : base($"ErrorCode : {errorCode} - Message {message}")
        {
        }

        /// <summary>
        /// The message is built as "method ~ Code:Message", and method defaults to the calling
        /// member's name.
        /// </summary>
        public InvalidUserCatalogContextTokenException(HttpError error, [CallerMemberName] string method = "")
        : base($"{method} ~ {error.Code}:{error.Message}")
        {
        }
    }
}
