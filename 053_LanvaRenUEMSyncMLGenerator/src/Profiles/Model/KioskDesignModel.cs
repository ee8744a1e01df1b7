/*
 * Root of the kiosk layout JSON: the available apps and the named groups. PublishedApps has no
 * JsonProperty, so Newtonsoft uses its C# name as the key.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    [Serializable]
    public class KioskDesignModel
    {
        [JsonProperty("availableApps")]
        public List<KioskApp> AvailableApps { get; set; }

        [JsonProperty("groups")]
        public List<KioskPublishedApp> Groups { get; set; }

        public List<KioskApp> PublishedApps { get; set; }
    }
}
