/*
 * Data row linking a user's names and ids to a source image key and a policy, with the instances
 * that refer to it.
 */
using System.Collections.Generic;

namespace Provider
{
    public partial class AWUserEntitlement
    {
        /// <summary>
        /// Starts the instance collection empty so callers can add to it without a null check.
        /// </summary>
        public AWUserEntitlement()
        {
            this.AWInstanceVMs = new HashSet<AWInstanceVM>();
        }

        public string entitlementId { get; set; }
        public string fullname { get; set; }
        public string userId { get; set; }
        public string username { get; set; }
        public string AWSourceVM_svmId { get; set; }
        public string AWPolicy_policyId { get; set; }

        public virtual AWPolicy AWPolicy { get; set; }
        public virtual ICollection<AWInstanceVM> AWInstanceVMs { get; set; }
    }
}
