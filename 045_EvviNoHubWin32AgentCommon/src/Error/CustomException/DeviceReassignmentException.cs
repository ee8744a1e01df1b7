using System;

namespace EvviNo.Hub.Win32Agent.Common.Error.CustomException
{
    /// <summary>
    /// A step of the device reassignment failed; the reassignment rolls back to the staging user.
    /// </summary>
    public class DeviceReassignmentException : Exception
    {
        public DeviceReassignmentException(string message)
            : base(message)
        {
        }
    }
}
