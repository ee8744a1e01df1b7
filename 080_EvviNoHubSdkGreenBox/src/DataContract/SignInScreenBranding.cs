using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Data contract for the Sign In screen branding.
    /// </summary>
    public class SignInScreenBranding
    {
        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        /// <value>The background color.</value>
        [JsonProperty("backgroundColor")]
        public string? backgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the background image URL.
        /// </summary>
        /// <value>The background image URL.</value>
        [JsonProperty("backgroundImageUrl")]
        public string? backgroundImageUrl { get; set; }

        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        /// <value>The name of the company.</value>
        [JsonProperty("companyName")]
        public string? companyName { get; set; }

        /// <summary>
        /// Gets or sets the logo URL.
        /// </summary>
        /// <value>The logo URL.</value>
        [JsonProperty("logoUrl")]
        public string? logoUrl { get; set; }

        /// <summary>
        /// Gets or sets the masthead background color.
        /// </summary>
        /// <value>The masthead background color.</value>
        [JsonProperty("mastheadBackgroundColor")]
        public string? mastheadBackgroundColor { get; set; }
    }
}
