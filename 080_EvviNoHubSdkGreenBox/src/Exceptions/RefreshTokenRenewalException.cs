/*
 * Exception that carries either a plain message or one built from an HttpError plus the name of
 * the calling member.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvviNo.Hub.Sdk.GreenBox.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class RefreshTokenRenewalException : Exception
    {
        public RefreshTokenRenewalException()
        {
        }

        public RefreshTokenRenewalException(string message) : base(message)
        {
        }

        public RefreshTokenRenewalException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message reads "method ~ Code:Message", and the method name comes from
        /// CallerMemberName unless it is passed explicitly.
        /// </summary>
        public RefreshTokenRenewalException(HttpError error, [CallerMemberName] string method = "")
        : base($"{method} ~ {error.Code}:{error.Message}")
        {
        }
    }
}
