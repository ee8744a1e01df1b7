using System;

namespace EvviNo.Hub.Win32Agent.Common.Error.CustomException
{
    /// <summary>
    /// The user canceled the request in the hub app.
    /// </summary>
    public class UserCanceledException : Exception
    {
        public UserCanceledException(string message)
            : base(message)
        {
        }
    }
}
