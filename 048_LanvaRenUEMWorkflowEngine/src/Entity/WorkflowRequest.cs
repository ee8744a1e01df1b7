/*
 * Request carrying a workflow's name, id, version and type, and its definition as a raw string.
 */
using System;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class WorkflowRequest
    {
        public string WorkflowName { get; set; }

        public Guid WorkflowUuid { get; set; }

        public string Version { get; set; }

        public string Definition { get; set; }

        public string Type { get; set; }
    }
}
