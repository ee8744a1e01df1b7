/*
 * Gathers interop sizes, a registry access mask and the exit codes that patch installs return. A
 * fixed set classifies some of those codes as not worth retrying. Only IsPatchNonRetryableExitCode
 * reads that set.
 */
using System;
using System.Collections.Generic;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// Constants for Component-based servicing (CBS) and Windows Update exit codes.
    /// </summary>
    public static class InteropConstants
    {
        public const int TokenSourceLength = 8;

        /// <summary>
        /// Classic Windows path length limit, in characters.
        /// </summary>
        public const int MaxPath = 260;

        public const int KeyRead = 0x20019; // KEY_READ

        #region Exception Codes
        public const uint CbsNotApplicableExitCode = 0x800F081E;

        public const uint CbsSourceMissingExitCode = 0x800F081F;

        public const uint CbsInvalidPackageExitCode = 0x800F0805;

        public const uint CbsStoreCorruptionExitCode = 0x800F0831;

        public const uint SxsComponentStoreCorruptExitCode = 0x80073712;

        public const uint WuNotApplicableExitCode = 0x80240017;

        public const uint WuNewServicingStackRequiredExitCode = 0x80242017;

        public const uint ErrorBadFormatExitCode = 11;

        /// <summary>
        /// This is a positive Win32 value, so ErrorCodes.Succeeded treats it as success.
        /// </summary>
        public const uint ErrorSuccessRebootRequired = 3010;

        /// <summary>
        /// The high bit is clear, so this is a success HRESULT and is deliberately absent from the
        /// non-retryable set.
        /// </summary>
        public const uint WuRebootRequiredSuccessCode = 0x240005;

        public const uint WuAlreadyInstalledSuccessCode = 0x240006;

        /// <summary>
        /// Returns true only for the eight codes listed in the set. Every other value returns
        /// false, including the reboot and already-installed success codes.
        /// </summary>
        public static bool IsPatchNonRetryableExitCode(uint exitCode)
        {
            return PatchNonRetryableExitCodes.Contains(exitCode);
        }

        /// <summary>
        /// The members are compile-time constants, so declaring the set after the method causes no
        /// initialization-order problem.
        /// </summary>
        private static readonly HashSet<uint> PatchNonRetryableExitCodes = new HashSet<uint>
        {
            CbsNotApplicableExitCode,
            CbsSourceMissingExitCode,
            CbsInvalidPackageExitCode,
            CbsStoreCorruptionExitCode,
            SxsComponentStoreCorruptExitCode,
            WuNotApplicableExitCode,
            WuNewServicingStackRequiredExitCode,
            ErrorBadFormatExitCode
        };
        #endregion
    }
}
