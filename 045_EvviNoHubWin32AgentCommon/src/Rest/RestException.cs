/*
 * Exception that wraps failures of HTTP requests and keeps the original error as its inner
 * exception.
 */
using System;

namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    public class RestException : Exception
    {
        public RestException(string message, Exception innerException): base(message, innerException)
        { }

        public RestException(string message): base(message) { }
    }
}
