using System.Runtime.InteropServices.ComTypes;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Locally unique identifier
    /// </summary>
    public struct LUID
    {
        public int LowPart;
        public int HighPart;
    }

    /// <summary>
    /// A locally unique identifier together with its attributes
    /// </summary>
    public struct LUID_AND_ATTRIBUTES
    {
        public LUID Luid;
        public uint Attributes;
    }

    /// <summary>
    /// Uniquely identifies a process by its id and start time
    /// </summary>
    public struct RM_UNIQUE_PROCESS
    {
        public int dwProcessId;
        public FILETIME ProcessStartTime;
    }
}
