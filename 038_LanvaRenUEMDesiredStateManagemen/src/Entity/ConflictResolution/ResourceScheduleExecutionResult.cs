/*
 * Adds resource type, uuid, sources and properties to a scheduler execution result. Its two
 * virtual checks return false here and are overridden by resource-specific results such as
 * AppScheduleExecutionResult.
 */
using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution
{
    public class ResourceScheduleExecutionResult : TaskSchedulerExecutionResult
    {
        public ResourceType ResourceType { get; set; }
        public Guid ResourceUuid { get; set; }
        public List<Source> Sources { get; set; }
        public IDictionary<string, string> Properties { get; set; }

        public virtual bool IsResourceInstalled()
        {
            return false;
        }
        public virtual bool IsResourceInstallationFailed()
        {
            return false;
        }
    }
}
