/*
 * Holds a resource type, a flag string and a delegate mapping a string to resource details, with
 * no behavior or defaults.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    using System;

    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.WorkflowEngine.Entity.Device;

    public class ResourceTagDetails
    {
        public ResourceType ResourceType { get; set; }

        public string WorkflowResourceViaDsmOverrideFlag { get; set; }

        public Func<string, ResourceDetails> ResourceDetailsFromInstallParam { get; set; }
    }
}
