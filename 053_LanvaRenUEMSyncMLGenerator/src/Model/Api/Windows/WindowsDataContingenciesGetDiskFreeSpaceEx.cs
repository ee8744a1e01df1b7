/*
 * Disk free space contingency whose Type is always "GetDiskFreeSpaceEx", carrying a volume
 * property id string.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class WindowsDataContingenciesGetDiskFreeSpaceEx : Property
    {
        [JsonProperty("volume_property_id")]
        public string VolumePropertyId { get; set; }

        public override string Type { get; } = "GetDiskFreeSpaceEx";
    }
}
