/*
 * Holds the appearance settings for the start screen and the welcome screen, plus the Windows app
 * download links. Each value is read from a JSON key spelled like its property. Colors and text
 * are strings, which stay null when absent. Transparencies are non-nullable ints, so a missing
 * transparency key gives 0 rather than null.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class DesktopExperience : IHttpResource
    {
        [JsonProperty("startScreenBackgroundColor")]
        public string startScreenBackgroundColor { get; set; }

        [JsonProperty("startScreenBackgroundTransparency")]
        public int startScreenBackgroundTransparency { get; set; }

        [JsonProperty("startScreenFontColor")]
        public string startScreenFontColor { get; set; }

        [JsonProperty("startScreenFontTransparency")]
        public int startScreenFontTransparency { get; set; }

        [JsonProperty("startScreenLogoCaption")]
        public string startScreenLogoCaption { get; set; }

        [JsonProperty("welcomeScreenBackgroundColor")]
        public string welcomeScreenBackgroundColor { get; set; }

        [JsonProperty("welcomeScreenBackgroundTransparency")]
        public int welcomeScreenBackgroundTransparency { get; set; }

        [JsonProperty("welcomeScreenButtonColor")]
        public string welcomeScreenButtonColor { get; set; }

        [JsonProperty("welcomeScreenFontColor")]
        public string welcomeScreenFontColor { get; set; }

        [JsonProperty("welcomeScreenFontTransparency")]
        public int welcomeScreenFontTransparency { get; set; }

        [JsonProperty("welcomeScreenUserWelcomeMessage")]
        public string welcomeScreenUserWelcomeMessage { get; set; }

        /// <summary>
        /// Nested object that stays null when the key is absent, so check it before reading its
        /// members.
        /// </summary>
        [JsonProperty("windowsAppDownloadLinks")]
        public WindowsAppDownloadLinks windowsAppDownloadLinks { get; set; }
    }
}
