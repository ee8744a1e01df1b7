/*
 * Maps workflow settings to storage columns. AssignmentStatus, WorkflowType and WorkflowTarget use
 * the columns State, Type and Target, while the other properties use their own names.
 * DeploymentMode is a string here, whereas the entitlement classes use the DeploymentMode enum.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class WorkflowResource
    {
        public Guid WorkflowUuid { get; set; }
        public string DeploymentMode { get; set; }

        [Column("State")]
        public AssignmentStatus AssignmentStatus { get; set; }
        public Guid ConfigBundleUuid { get; set; }

        public bool ShowInCatalog { get; set; }

        [Column("Type")]
        public WorkflowType WorkflowType { get; set; }

        [Column("Target")]
        public WorkflowTarget WorkflowTarget { get; set; }
    }
}
