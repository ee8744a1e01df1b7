using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.WebLinkBookmark
{
    /// <summary>
    /// The user's personal bookmarks; Bookmarks stays null when the JSON omits it.
    /// </summary>
    public class WebLinkBookmark
    {
        [JsonProperty("bookmarks")]
        public List<Bookmark> Bookmarks { get; set; }
    }
}
