/*
 * One named group of kiosk apps; the JSON key title fills GroupName, and apps fills the list.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    [Serializable]
    public class KioskPublishedApp
    {
        [JsonProperty("title")]
        public string GroupName { get; set; }

        [JsonProperty("apps")]
        public List<KioskApp> PublishedApps { get; set; }
    }
}
