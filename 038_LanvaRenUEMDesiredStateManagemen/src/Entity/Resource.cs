using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Represents the resource.
    /// </summary>
    public class Resource
    {
        private const string DeploymentMode = "deployment_mode";

        /// <summary>
        /// Gets and sets the resource Unique Id.
        /// </summary>
        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        /// <summary>
        /// Gets and sets the resource type.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ResourceType Type { get; set; }

        /// <summary>
        /// Gets and sets the resource properties.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "properties")]
        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets and sets the resource assignment status.
        /// </summary>
        [JsonProperty("assignment_status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AssignmentStatus AssignmentStatus { get; set; }

        /// <summary>
        /// Gets and sets the resource sub-resources.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "sub_resources")]
        [JsonProperty("sub_resources")]
        public List<SubResource> SubResources { get; set; }

        /// <summary>
        /// Check if the resource deployment mode is on_demand
        /// </summary>
        /// <returns></returns>
        public bool IsOnDemandDeploymentMode()
        {
            return Properties.TryGetValue(DeploymentMode, out var value) && Enum.TryParse(value, out DeploymentMode deploymentMode) && deploymentMode == Entity.DeploymentMode.ON_DEMAND;
        }


        /// <summary>
        /// Check if the resource deployment mode is onboarding
        /// </summary>
        /// <returns></returns>
        public bool IsOnboardingDeploymentMode()
        {
            return Properties.TryGetValue(DeploymentMode, out var value) && Enum.TryParse(value, out DeploymentMode deploymentMode) && deploymentMode == Entity.DeploymentMode.ONBOARDING;
        }

        /// <summary>
        /// Returns true if the resource is device trust workflow, false otherwise.
        /// </summary>
        /// <returns>Boolean.</returns>
        public bool IsDeviceTrustWorkflow()
        {
            // not a workflow, return
            if (this.Type != ResourceType.WORKFLOWS)
            {
                return false;
            }

            // no workflow_type set for the workflow, return
            if (!this.Properties.TryGetValue("workflow_type", out var workflowType))
            {
                return false;
            }

            // device trust is not set, return
            if (!Enum.TryParse<WorkflowType>(workflowType, out var workflow) || workflow != WorkflowType.DeviceTrust)
            {
                return false;
            }

            // everything checks out as device trust workflow then
            return true;
        }
    }
}
