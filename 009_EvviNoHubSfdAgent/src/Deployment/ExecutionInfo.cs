/*
 * Holds the settings for running one command as plain mutable properties with no logic: flags, an
 * environment pointer, time and retry limits, directories, an access token, and a command line or
 * a file name and contents for one.
 */
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class ExecutionInfo
    {
        public const uint MsiAlreadyRunningExitCode = 1618;

        public ExecutionFlags Flags { get; set; }
        public nint Environment { get; set; }
        public uint MaxExecuteTime { get; set; }
        public uint RetryInterval { get; set; }
        public uint RetryCount { get; set; }
        public string WorkingDirectory { get; set; }
        public string CacheDirectory { get; set; }

        public string CommandLine { get; set; }
        public string CommandLineFileName { get; set; }
        public string CommandLineFileData { get; set; }

        public SafeAccessTokenHandle Token { get; set; }

        /// <summary>
        /// Four exit-code sets classify a result. Nothing here checks that they are non-null or
        /// disjoint.
        /// </summary>
        public IEnumerable<uint> SuccessExitCodes { get; set; }
        public IEnumerable<uint> RebootExitCodes { get; set; }
        public IEnumerable<uint> RetryExitCodes { get; set; }
        public IEnumerable<uint> DeferralExitCodes { get; set; }
    }
}
