namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Selective application list sample model.
    /// </summary>
    public class SelectiveApplicationListSampleModel
    {
        /// <summary>
        /// Gets or sets the application identifier.
        /// </summary>
        [JsonProperty("app_id")]
        public string ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the build version identifier.
        /// </summary>
        [JsonProperty("build_version_id")]
        public string BuildVersionId { get; set; }

        /// <summary>
        /// Gets or sets the application version.
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the size of the application.
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets the size of the dynamic app.
        /// </summary>
        [JsonProperty("dynamic_size")]
        public long DynamicSize { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        [JsonProperty("user_uuid")]
        public Guid? UserUuid { get; set; }
    }
}
