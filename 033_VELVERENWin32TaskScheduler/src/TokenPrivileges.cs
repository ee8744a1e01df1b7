/*
 * Privilege-count header followed by exactly one Luid/attributes entry.
 */
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.TaskScheduler
{
    /// <summary>
    /// Pack = 1 places Privileges right after the 4-byte count, with no alignment padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TokenPrivileges
    {
        public int PrivilegeCount;
        public LuidAndAttributes Privileges;
    }
}
