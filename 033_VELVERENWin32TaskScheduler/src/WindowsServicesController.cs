/*
 * Wraps native service and token handles in SafeHandle types, so the runtime closes each one once
 * through the matching WindowsServiceController close call. Zero and -1 count as invalid and are
 * never passed to the close call.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Security;
using System.Security.Permissions;
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler
{
    internal class SafeServiceHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// The parameterless constructor lets interop marshaling create the wrapper and fill in the
        /// handle; true marks the handle as owned, so it is released.
        /// </summary>
        internal SafeServiceHandle() : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return WindowsServiceController.CloseServiceHandle(this.handle);
        }
    }

    internal class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        internal SafeTokenHandle(IntPtr handle) : base(true)
        {
            this.SetHandle(handle);
        }

        protected override bool ReleaseHandle()
        {
            return WindowsServiceController.CloseHandle(this.handle);
        }
    }
}
