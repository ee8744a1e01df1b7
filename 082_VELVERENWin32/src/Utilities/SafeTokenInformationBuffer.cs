/*
 * Owns an unmanaged block from AllocHGlobal for token-information data, frees it with FreeHGlobal
 * when released, and reads a structure from the block's start.
 */
using System;
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Utilities
{
    internal sealed class SafeTokenInformationBuffer : SafeBuffer
    {
        public SafeTokenInformationBuffer(int size)
            : base(true)
        {
            SetHandle(Marshal.AllocHGlobal(size));
            // Records the byte length so that SafeBuffer's bounded read and write methods know the
            // block's size.
            Initialize((ulong)size);
        }

        private SafeTokenInformationBuffer()
            : base(true)
        {
            SetHandle(IntPtr.Zero);
        }

        /// <summary>
        /// Wraps a zero handle, which SafeBuffer treats as invalid, so ReleaseHandle is not run to
        /// free it.
        /// </summary>
        public static SafeTokenInformationBuffer InvalidBuffer
        {
            get { return new SafeTokenInformationBuffer(); }
        }

        public T GetStructure<T>()
        {
            return Marshal.PtrToStructure<T>(handle);
        }

        protected override bool ReleaseHandle()
        {
            Marshal.FreeHGlobal(handle);
            return true;
        }
    }
}
