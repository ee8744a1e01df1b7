using System;

namespace EvviNo.Hub.Win32Agent.Common.Error.CustomException
{
    /// <summary>
    /// A setting that silent enrollment needs is not stored.
    /// </summary>
    public class SilentParameterAbsentException : Exception
    {
        public SilentParameterAbsentException(string message)
            : base(message)
        {
        }
    }
}
