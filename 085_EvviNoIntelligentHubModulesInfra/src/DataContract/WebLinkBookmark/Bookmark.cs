using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.WebLinkBookmark
{
    /// <summary>
    /// A personal web link bookmark, as read from and sent to the bookmark service.
    /// </summary>
    public class Bookmark
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("iconAttributes")]
        public IconAttributes IconAttributes { get; set; }
    }

    /// <summary>
    /// The letter tile shown for a bookmark.
    /// </summary>
    public class IconAttributes
    {
        [JsonProperty("alphabet")]
        public string Alphabet { get; set; }

        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }
    }
}
