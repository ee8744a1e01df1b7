using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Data contract for a customer's portal branding.
    /// </summary>
    public class PortalBranding
    {
        /// <summary>
        /// Gets or sets the app icon background color.
        /// </summary>
        /// <value>The app icon background color.</value>
        [JsonProperty("appIconBackgroundColor")]
        public string? appIconBackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the app icon background transparency.
        /// </summary>
        /// <value>The app icon background transparency.</value>
        [JsonProperty("appIconBackgroundTransparency")]
        public int appIconBackgroundTransparency { get; set; }

        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        /// <value>The background color.</value>
        [JsonProperty("backgroundColor")]
        public string? backgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the background highlight url.
        /// </summary>
        /// <value>The background highlight url.</value>
        [JsonProperty("backgroundHighlightUrl")]
        public string? backgroundHighlightUrl { get; set; }

        /// <summary>
        /// Gets or sets the background image url.
        /// </summary>
        /// <value>The background image url.</value>
        [JsonProperty("backgroundImageUrl")]
        public string? backgroundImageUrl { get; set; }

        /// <summary>
        /// Gets or sets the background pattern url.
        /// </summary>
        /// <value>The background pattern url.</value>
        [JsonProperty("backgroundPatternUrl")]
        public string? backgroundPatternUrl { get; set; }

        /// <summary>
        /// Gets or sets the foreground color.
        /// </summary>
        /// <value>The foreground color.</value>
        [JsonProperty("foregroundColor")]
        public string? foregroundColor { get; set; }

        /// <summary>
        /// Gets or sets the lettering effect.
        /// </summary>
        /// <value>The lettering effect.</value>
        [JsonProperty("letteringEffect")]
        public string? letteringEffect { get; set; }

        /// <summary>
        /// Gets or sets the masthead background color.
        /// </summary>
        /// <value>The masthead background color.</value>
        [JsonProperty("mastheadBackgroundColor")]
        public string? mastheadBackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the masthead foreground color.
        /// </summary>
        /// <value>The masthead foreground color.</value>
        [JsonProperty("mastheadForegroundColor")]
        public string? mastheadForegroundColor { get; set; }
    }
}
