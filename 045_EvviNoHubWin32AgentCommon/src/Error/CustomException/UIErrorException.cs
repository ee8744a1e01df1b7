using System;

namespace EvviNo.Hub.Win32Agent.Common.Error.CustomException
{
    /// <summary>
    /// The hub app answered a request with an error.
    /// </summary>
    public class UIErrorException : Exception
    {
        public UIErrorException(string message)
            : base(message)
        {
        }
    }
}
