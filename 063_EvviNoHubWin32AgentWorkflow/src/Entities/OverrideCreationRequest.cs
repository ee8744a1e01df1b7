/*
 * Carries, with no behavior or defaults, a step execution context, a resource Guid, type and
 * version, a target string, a string-to-string metadata map and two flags for one request.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    using System;
    using System.Collections.Generic;

    using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;

    public class OverrideCreationRequest
    {
        public StepExecutionContext Context { get; set; }

        public Guid ResourceUuid { get; set; }

        public ResourceType ResourceType { get; set; }

        public string Version { get; set; }

        public string Target { get; set; }

        public IDictionary<string, string> Metadata { get; set; }

        public bool IsRequired { get; set; }

        public bool IsEVM { get; set; }
    }
}
