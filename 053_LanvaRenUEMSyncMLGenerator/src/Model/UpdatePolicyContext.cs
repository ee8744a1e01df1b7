using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.SyncML.Generator.Model
{
    /// <summary>
    /// Identifiers and key/value payload for publishing an update policy to the hub.
    /// </summary>
    public class UpdatePolicyContext
    {
        public UpdatePolicyContext()
        {
        }

        /// <summary>
        /// Guid.Empty by default; nothing here checks that it was set.
        /// </summary>
        public Guid PolicyUuid { get; set; }

        public Guid PolicyVersionUuid { get; set; }

        /// <summary>
        /// Payload must have the folloing keys and values
        /// PolicyUuid - the uuid provided by the hub on agent initiated publish flow
        /// Platform - should always be "Windows";
        /// PolicyVersionUuid - an uuid created by the agent
        /// Name - the policy name
        /// Type - any value
        /// SubType - any value 
        /// IsBundlePolicy - false
        /// AssignmentGroupUuid - Guid.Empty.ToString()
        /// </summary>
        public Dictionary<string, string> PolicyPayload { get; set; }
    }
}
