/*
 * How a script appears in a catalog, read from snake-case JSON keys: display name and description,
 * text shown before and after the action, icon choice and URL, action type and category ids.
 */
namespace VELVEREN.Win32.Agent.Entity.Script
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class CatalogDisplay
    {
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        [JsonProperty("display_desc")]
        public string DisplayDescription { get; set; }

        [JsonProperty("pre_action_text")]
        public string PreActionText { get; set; }

        [JsonProperty("post_action_text")]
        public string PostActionText { get; set; }

        [JsonProperty("use_default_icon")]
        public bool UseDefaultIcon { get; set; }

        [JsonProperty("catalog_icon_url")]
        public string CatalogIconUrl { get; set; }

        [JsonProperty("action_type")]
        public string ActionType { get; set; }

        /// <summary>
        /// Holds integer category ids; if the key is missing, Newtonsoft leaves the list null.
        /// </summary>
        [JsonProperty("categories")]
        public List<int> Categories { get; set; }
    }
}
