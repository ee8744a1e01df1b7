using System;

namespace EvviNo.Hub.Win32Agent.Common.Error.CustomException
{
    /// <summary>
    /// The identity server's answer lacked what silent enrollment needs.
    /// </summary>
    public class VidmSilentAuthException : Exception
    {
        public VidmSilentAuthException(string message)
            : base(message)
        {
        }
    }
}
