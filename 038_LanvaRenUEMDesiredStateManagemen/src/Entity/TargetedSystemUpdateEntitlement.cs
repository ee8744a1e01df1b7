/*
 * Extends Entitlement with a deployment mode, a context, an article ID and optional
 * deployment-version and external-update UUIDs.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class TargetedSystemUpdateEntitlement : Entitlement
    {
        public DeploymentMode DeploymentMode { get; set; }
        public ContextType Context { get; set; }
        public string ArticleId { get; set; }
        public Guid? DeploymentVersionUuid { get; set; }
        public Guid? ExternalUpdateUuid { get; set; }
    }
}
