/*
 * Wraps a native execution-result pointer as a SafeBuffer that owns it and frees it through a
 * caller-supplied delegate.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.Hub.SfdAgent.Downloader.Adaptiva
{
    internal class SafeExecutionResultHandle : SafeBuffer
    {
        private Func<IntPtr, bool> releaseHandler;
        public SafeExecutionResultHandle() : base(true) { }


        public SafeExecutionResultHandle(IntPtr handle) : base(true)
        {
            SetHandle(handle);
        }

        /// <summary>
        /// Must be set before the handle is released.
        /// </summary>
        public void SetReleaseHandler(Func<IntPtr,bool> releaseHandler)
        {
            this.releaseHandler = releaseHandler;
        }
        protected override bool ReleaseHandle()
        {
            // With no handler set, release reports failure by returning false.
            return releaseHandler?.Invoke(handle) ?? false;
        }
    }
}
