using System;

namespace VELVEREN.Win32.Utilities.CustomException
{
    /// <summary>
    /// Thrown when the time windows of a device cannot be fetched from the server.
    /// </summary>
    public class TimeWindowException : Exception
    {
        public TimeWindowException(string message) : base(message)
        {
        }
    }
}
