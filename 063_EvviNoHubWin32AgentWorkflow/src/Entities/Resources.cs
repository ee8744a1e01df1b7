namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    /// <summary>
    /// Contains payload that comes in part of response provided by API
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Gets or sets list of workflows
        /// </summary>
        [JsonProperty("workflows")]
        public IEnumerable<WorkflowResource> Workflows { get; set; }

        /// <summary>
        /// Gets or sets IsDsmFeatureFlagEnabled
        /// </summary>
        [JsonProperty("is_dsm_feature_flag_enabled")]
        public bool IsDsmFeatureFlagEnabled { get; set; }

        /// <summary>
        /// Gets or sets AccessToken
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
