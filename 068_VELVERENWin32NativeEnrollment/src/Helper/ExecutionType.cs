using System;

namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    /// <summary>
    /// Enum holds the execution types.
    /// </summary>
    public enum ExecutionType
    {
        /// <summary>
        /// Execution type of bitlocker
        /// </summary>
        BitlockerToGo,
    }
}
