using System;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines the bit-fields of operation states.
    /// </summary>
    [Flags]
    public enum RebootFlags : uint
    {
        None = 0,

        /// <summary>
        /// Reboot the system immediately if required.
        /// </summary>
        Now = 0x02,

        /// <summary>
        /// Allow notifications; otherwise suppress notifications
        /// unless work hours is indicated.
        /// </summary>
        WorkHours = 0x04,

        /// <summary>
        /// Shutdown the system instead of rebooting
        /// </summary>
        Auto = 0x08
    }
}
