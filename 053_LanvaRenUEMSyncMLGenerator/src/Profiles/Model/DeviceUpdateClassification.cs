/*
 * One row of the helper's classification table: enum value, its name, and its GUID kept as a
 * string.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;

    public class DeviceUpdateClassification
    {
        public UpdateClassification UpdateClassification { get; set; }

        public string UpdateClassificationName { get; set; }

        public string UpdateClassificationGuid { get; set; }
    }
}
