namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Managed Application Information SampleModel
    /// </summary>
    public class ManagedApplicationInformationSampleModel
    {
        /// <summary>
        /// Gets or sets the application identifier.
        /// </summary>
        [JsonProperty("app_id")]
        public string ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the management flag.
        /// </summary>
        [JsonProperty("management_flags")]
        public int ManagementFlag { get; set; }

        /// <summary>
        /// Gets or sets the application status.
        /// </summary>
        [JsonProperty("status")]
        public string AppStatus { get; set; }

        /// <summary>
        /// Gets or sets the collections of P2P branch cache statistics.
        /// </summary>
        [JsonProperty("branch_cache_statistics")]
        public List<P2PBranchCacheStatistics> P2PBranchCacheStatistics { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        [JsonProperty("user_uuid")]
        public Guid? UserUuid { get; set; }

        /// <summary>
        /// Gets or sets the application deployment version identifier.
        /// </summary>
        [JsonProperty("app_deployment_version_uuid")]
        public Guid? AppDeploymentVersionUuid { get; set; }
    }
}
