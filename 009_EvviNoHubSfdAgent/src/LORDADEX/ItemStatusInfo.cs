/*
 * Holds an item's status as settable properties with no logic, grouping retry settings, reboot and
 * policy flags, and failure and download details into nested structs.
 */
using System;

namespace EvviNo.Hub.SfdAgent.LORDADEX
{
    public class ItemStatusInfo
    {
        #region Public Properties

        /// <summary>
        /// Struct properties return copies, so edit a field such as RetryCount by changing a copy
        /// and assigning it back.
        /// </summary>
        public ExecutionInfo Execution { get; set; }
        public RebootInfo Reboot { get; set; }
        public PolicyInfo Policy { get; set; }
        public FailureInfo Failure { get; set; }
        /// <summary>
        /// Independent of Policy.IsDependency; setting one leaves the other unchanged.
        /// </summary>
        public bool IsDependency { get; set; }
        public bool Action { get; set; }
        public DownloadInfo Download { get; set; }

        #endregion // public Properties

        #region Public structures

        public struct ExecutionInfo
        {
            public uint RetryInterval { get; set; }
            /// <summary>
            /// A byte, so at most 255.
            /// </summary>
            public byte RetryCount { get; set; }
        }

        public struct RebootInfo
        {
            public bool PerformReboot { get; set; }
        }

        public struct PolicyInfo
        {
            public bool IsDependency { get; set; }
        }

        public struct FailureInfo
        {
            public int ErrorCode { get; set; }
            public string ErrorMessage { get; set; }
        }

        public struct DownloadInfo
        {
            /// <summary>
            /// Progress is this over BytesTotal, e.g. 512 of 2048 is a quarter.
            /// </summary>
            public ulong BytesTransferred { get; set; }
            public ulong BytesTotal { get; set; }
            public Guid ContentId { get; set; }
            public string ErrorMessage { get; set; }
        }

        #endregion // Public Structures
    }
}
