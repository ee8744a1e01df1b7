/*
 * Links a workflow to a config bundle and lists its triggers; the class is excluded from code
 * coverage measurement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    [ExcludeFromCodeCoverage]
    public class WorkflowConfig
    {
        public Guid WorkflowUuid { get; set; }
        public Guid ConfigBundleId { get; set; }
        public IEnumerable<WorkflowTrigger> Triggers { get; set; }
    }
}
