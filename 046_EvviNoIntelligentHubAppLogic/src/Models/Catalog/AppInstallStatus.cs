namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    using Newtonsoft.Json;

    /// <summary>
    /// AppInstallStatus.
    /// </summary>
    public class AppInstallStatus
    {
        /// <summary>
        /// Gets or sets AppId.
        /// </summary>
        [JsonProperty(PropertyName = "appId")]
        public string AppId { get; set; }

        /// <summary>
        /// Gets or sets Status.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
    }
}
