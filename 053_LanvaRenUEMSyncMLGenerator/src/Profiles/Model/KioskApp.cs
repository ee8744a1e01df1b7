/*
 * Describes one kiosk tile as exchanged in JSON: identity, display text, image, launch details and
 * placement. Newtonsoft maps each property to the short JSON key in its attribute, so renaming a
 * C# property keeps the JSON format, but changing a key breaks existing JSON.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    using System;
    using Newtonsoft.Json;

    [Serializable]
    public class KioskApp
    {
        [JsonProperty("id")]
        public string ApplicationID { get; set; }

        [JsonProperty("text")]
        public string Name { get; set; }

        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }

        [JsonProperty("appType")]
        public string AppType { get; set; }

        [JsonProperty("exePath")]
        public string ExePath { get; set; }

        [JsonProperty("showGear")]
        public string ShowGear { get; set; }

        [JsonProperty("aumID")]
        public string AUMID { get; set; }

        [JsonProperty("pfn")]
        public string PackageFamilyName { get; set; }

        [JsonProperty("appSize")]
        public string AppSize { get; set; }

        /// <summary>
        /// Coordinates and sizes are typed string, not number, so any arithmetic on them needs
        /// parsing first.
        /// </summary>
        [JsonProperty("x")]
        public string XCoOrdinate { get; set; }

        [JsonProperty("y")]
        public string YCoOrdinate { get; set; }

        [JsonProperty("width")]
        public string Width { get; set; }

        [JsonProperty("height")]
        public string Height { get; set; }
    }
}
