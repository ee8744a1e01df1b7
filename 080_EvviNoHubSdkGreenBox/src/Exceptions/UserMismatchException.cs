/*
 * GetHttpError throws this for the error code "authorization.invalid.usermismatch", passing that
 * code and the server's message.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Sdk.GreenBox.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class UserMismatchException : Exception
    {
        public UserMismatchException()
        {
        }

        public UserMismatchException(string message) : base(message)
        {
        }

        public UserMismatchException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// For example, code "x" and message "y" give "Error Code : x, Message : y".
        /// </summary>
        public UserMismatchException(string errorCode, string message) : base($"Error Code : {errorCode}, Message : {message}")
        {
        }
    }
}
