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
    public class DeviceDetailsMissingException : Exception
    {
        public DeviceDetailsMissingException()
        {
        }

        public DeviceDetailsMissingException(string message) : base(message)
        {
        }

        public DeviceDetailsMissingException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message reads "method ~ Code:Message", and method defaults to the caller's member
        /// name, so a call from LoadAsync with Code "c" and Message "m" gives "LoadAsync ~ c:m".
        /// </summary>
        public DeviceDetailsMissingException(HttpError error, [CallerMemberName] string method = "")
        : base($"{method} ~ {error.Code}:{error.Message}")
        {
        }
    }
}
