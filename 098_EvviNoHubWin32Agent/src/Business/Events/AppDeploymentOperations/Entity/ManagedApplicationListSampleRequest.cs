namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Collections for <see cref="ManagedApplicationInformationSampleModel"/> model
    /// </summary>
    public class ManagedApplicationListSampleRequest
    {
        /// <summary>
        /// Gets or sets a value indicating whether the request contains a complete or partial list.
        /// </summary>
        [JsonProperty("is_list_partial")]
        public bool IsPartial { get; set; }

        /// <summary>
        /// Gets or sets bundle IDs and status of applications managed by the agent in the request context.
        /// </summary>
        [JsonProperty("managed_apps_information")]
        public IEnumerable<ManagedApplicationInformationSampleModel> ManagedApplication { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        [JsonProperty("checkin_user_uuid")]
        public Guid? CheckInUserUuid { get; set; }
    }
}
