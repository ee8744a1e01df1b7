/*
 * Extends Entitlement with workflow settings: deployment mode, sub-resources, config bundle UUID,
 * catalog visibility, workflow type and target. SubResources has no initializer, so it stays null
 * until assigned.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class WorkflowEntitlement : Entitlement
    {
        public DeploymentMode DeploymentMode { get; set; }
        public List<SubResource> SubResources { get; set; }

        public Guid ConfigBundleUuid { get; set; }

        public bool ShowInCatalog { get; set; }

        public WorkflowType WorkflowType { get; set; }

        public WorkflowTarget WorkflowTarget { get; set; }
    }
}
