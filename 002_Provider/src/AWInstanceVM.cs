/*
 * Plain data row for one instance: status, keys, flags, download progress and sample count, plus
 * links to one entitlement and one policy.
 */
using System;

namespace Provider
{
    public partial class AWInstanceVM
    {
        public string instanceId { get; set; }
        public string instanceStatus { get; set; }
        public string keys { get; set; }
        public Nullable<bool> revoked { get; set; }
        public Nullable<bool> wiped { get; set; }
        /// <summary>
        /// Each string key and its matching reference property are set separately, and nothing here
        /// keeps the two in step.
        /// </summary>
        public string AWUserEntitlement_entitlementId { get; set; }
        public string AWPolicy_policyId { get; set; }
        public Nullable<int> download_percentage { get; set; }
        public string instanceName { get; set; }
        public Nullable<int> sampleCount { get; set; }

        public virtual AWUserEntitlement AWUserEntitlement { get; set; }
        public virtual AWPolicy AWPolicy { get; set; }
    }
}
