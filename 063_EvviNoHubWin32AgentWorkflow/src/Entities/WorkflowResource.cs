/*
 * A JSON-mapped description of a workflow resource that also serves as its own equality comparer.
 * Sets or dictionaries built with an instance treat resources with the same ResourceId as equal,
 * whatever their version, sub-resources or properties.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public class WorkflowResource : IEqualityComparer<WorkflowResource>
    {
        [JsonProperty("resource_id")]
        public Guid ResourceId { get; set; }

        [JsonProperty("version")] 
        public string Version { get; set; }

        [JsonProperty("sub_resources")] 
        public IList<Guid> SubResources { get; set; }

        [JsonProperty("properties")] 
        public WorkflowProperties Properties { get; set; }

        public bool Equals(WorkflowResource x, WorkflowResource y)
        {
            // Only ResourceId is compared, and a null argument makes this throw.
            return x.ResourceId == y.ResourceId;
        }

        public int GetHashCode(WorkflowResource obj)
        {
            if (obj.ResourceId == Guid.Empty)
            {
                return 0;
            }

            return obj.ResourceId.GetHashCode();
        }
    }
}
