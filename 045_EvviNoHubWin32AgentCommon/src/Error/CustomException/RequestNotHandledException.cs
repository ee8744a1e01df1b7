using System;

namespace EvviNo.Hub.Win32Agent.Common.Error.CustomException
{
    /// <summary>
    /// No hub app client handled the request.
    /// </summary>
    public class RequestNotHandledException : Exception
    {
        public RequestNotHandledException(string message)
            : base(message)
        {
        }
    }
}
