/*
 * Holds Windows result codes as unsigned constants, mixing small Win32 error numbers, HRESULTs and
 * one NTSTATUS value, plus two helpers that judge success by the sign bit alone. Neither helper
 * looks at the code's facility or severity fields.
 */
using System;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// Windows error codes
    /// </summary>
    public static class ErrorCodes
    {
        public const UInt32 Ok = 0;
        public const uint False = 1;
        public const uint FileNotFound = 2;
        public const uint AccessDenied = 5;
        public const uint OperationAborted = 995;
        /// <summary>
        /// The high bit is set, so Succeeded reports this HRESULT as a failure.
        /// </summary>
        public const uint Fail = 0x80004005;
        public const uint InvalidHandle = 6;
        public const uint BadLength = 24;
        public const uint InvalidParameter = 87;
        public const uint InsufficientBuffer = 122;
        public const uint MoreData = 234;
        public const uint NoMoreItems = 259;
        public const uint NotAllAssigned = 1300;
        public const uint InvalidArg = 0x80070057;
        public const uint NoInterface = 0x80004002;
        public const uint Pending = 0x8000000A;
        public const uint Abort = 0x80004004;
        public const uint ScheduleTaskNotRunning = 0x8004130B;
        /// <summary>
        /// Stored as uint, so it must be cast to int before it is passed to IsNTSuccess.
        /// </summary>
        public const uint StatusBufferTooSmall = 0xC0000023; // STATUS_BUFFER_TOO_SMALL
        public const uint NotFound = 0x80200001;
        public const uint NetworkDisconnected = 0x80200010;

        /// <summary>
        /// Indicates whether the NT status code is success.
        /// </summary>
        public static bool IsNTSuccess(int ntStatus)
        {
            // A negative value means the top bit is set. For example, 0xC0000023 cast to int is
            // negative, so this returns false.
            return ntStatus >= 0;
        }

        /// <summary>
        /// Indicates whether the operation was successful.
        /// </summary>
        public static bool Succeeded(UInt32 errorCode)
        {
            // Reinterprets the bits as signed. Pending (0x8000000A) becomes negative and fails,
            // while small Win32 codes such as AccessDenied (5) stay positive and count as
            // succeeded.
            return (int)errorCode >= 0;
        }
    }
}
