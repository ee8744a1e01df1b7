using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class Entitlement
    {
        public Guid ResourceUuid { get; set; }

        public string Version { get; set; }

        public string ResourceName { get; set; }

        public Guid RootOrganizationGroupUuid { get; set; }

        public string Target { get; set; }

        public AssignmentStatus AssignmentStatus { get; set; }

        /// <summary>
        /// Indicates whether the workflow is present only in assignment versions
        /// but not in the published versions, meaning it has never been
        /// published to devices.
        /// </summary>
        public bool IsWorkflowDeleted { get; set; }

        public string ResourceUniqueKey { get; set; }
        public string DeploymentStatus { get; set; }
        
        public Dictionary<string, string> EntitlementMetadata { get; set; }
    }

}
