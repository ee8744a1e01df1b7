/*
 * Data row for one baseline: name, status and error details, retry count, server and compliance
 * status, hash and algorithm type, version and apply times.
 */
using System;

namespace Provider
{
    public partial class BaselineStatus
    {
        /// <summary>
        /// BaselineId is a non-null Guid and defaults to Guid.Empty when never set, while every
        /// other field here may be null.
        /// </summary>
        public System.Guid BaselineId { get; set; }
        public string Name { get; set; }
        public Nullable<long> Status { get; set; }
        public Nullable<long> ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public Nullable<long> RetryCount { get; set; }
        public Nullable<long> ServerStatus { get; set; }
        public Nullable<System.DateTime> LastAppliedDate { get; set; }
        public string BaselineHash { get; set; }
        public Nullable<long> BaselineType { get; set; }
        public Nullable<long> HashAlgorithmType { get; set; }
        public Nullable<long> BaselineVersion { get; set; }
        public Nullable<long> Id { get; set; }
        public Nullable<long> ComplianceStatus { get; set; }
        public Nullable<System.DateTime> LastReappliedDate { get; set; }
    }
}
