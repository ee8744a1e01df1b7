namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Model responsible for ctx parsing
    /// </summary>
    public class CtxItem
    {
        /// <summary>
        /// Gets or sets the properties
        /// </summary>
        [JsonProperty("mtd")]
        public string? Mtd { get; set; }

        /// <summary>
        /// Gets or sets the properties
        /// </summary>
        [JsonProperty("iat")]
        public int Iat { get; set; }

        /// <summary>
        /// Gets or sets the properties
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
