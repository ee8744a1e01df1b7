using System;

namespace VELVEREN.Win32.Utilities.CustomException
{
    /// <summary>
    /// Thrown when no sample message handler stands for the requested sample type.
    /// </summary>
    public class UnIdentifiedSampleTypeException : Exception
    {
        public UnIdentifiedSampleTypeException(string message) : base(message)
        {
        }
    }
}
