namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Collections of <see cref="SelectiveApplicationListSampleModel"/>.
    /// </summary>
    public class SelectiveApplicationListSampleRequest
    {
        /// <summary>
        /// Gets or sets the list of installed applications.
        /// </summary>
        [JsonProperty("installed_apps")]
        public IEnumerable<SelectiveApplicationListSampleModel> InstalledApplications { get; set; }

        /// <summary>
        /// Gets or sets the list of uninstalled applications.
        /// Model is the same as installed applications only for now.
        /// </summary>
        [JsonProperty("uninstalled_apps")]
        public IEnumerable<SelectiveApplicationListSampleModel> UnInstalledAppIds { get; set; }
    }
}
