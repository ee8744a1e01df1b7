/*
 * Supplies a fixed lookup table that pairs each UpdateClassification enum value with a name string
 * and a GUID string. Callers get the whole table from the one static method and search it
 * themselves, for example by enum value or by GUID. The helper keeps no state, so nothing has to
 * be set up before the call and no result depends on an earlier call.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Helper
{
    using System.Collections.Generic;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;

    /// <summary>
    /// The table lives only in the method body, so adding a classification means adding one more
    /// initializer entry below and, if the value is new, a matching enum member.
    /// </summary>
    public static class DeviceUpdateClassificationHelper
    {
        /// <summary>
        /// Returns fifteen entries in the order written here, not sorted by name or enum value:
        /// Drivers and FeatureUpdates come after Updates. Unknown is entry zero, so code that
        /// relies on position depends on this order being kept.
        /// </summary>
        public static List<DeviceUpdateClassification> GetDeviceUpdateClassifications()
        {
            // A new list is allocated on every call, so a caller may add, remove or edit entries
            // without affecting later calls. The cost is rebuilding fifteen objects each time, so
            // callers that look up often can keep their own copy.
            return new List<DeviceUpdateClassification>()
            {
                new DeviceUpdateClassification()
                {
                    // Each name string is spelled exactly like its enum member, so
                    // UpdateClassification.ToString() yields the same text. GUIDs are stored as
                    // uppercase text, so an ordinal string comparison against a lowercase GUID
                    // finds no match unless both sides are parsed to Guid or compared ignoring
                    // case.
                    UpdateClassification = UpdateClassification.Unknown,
                    UpdateClassificationName = "Unknown",
                    UpdateClassificationGuid = "00000000-0000-0000-0000-000000000000"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.Application,
                    UpdateClassificationName = "Application",
                    UpdateClassificationGuid = "5C9376AB-8CE6-464A-B136-22113DD69801"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.Connectors,
                    UpdateClassificationName = "Connectors",
                    UpdateClassificationGuid = "434DE588-ED14-48F5-8EED-A15E09A991F6"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.CriticalUpdates,
                    UpdateClassificationName = "CriticalUpdates",
                    UpdateClassificationGuid = "E6CF1350-C01B-414D-A61F-263D14D133B4"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.DefinitionUpdates,
                    UpdateClassificationName = "DefinitionUpdates",
                    UpdateClassificationGuid = "E0789628-CE08-4437-BE74-2495B842F43B"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.DeveloperKits,
                    UpdateClassificationName = "DeveloperKits",
                    UpdateClassificationGuid = "E140075D-8433-45C3-AD87-E72345B36078"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.FeaturePacks,
                    UpdateClassificationName = "FeaturePacks",
                    UpdateClassificationGuid = "B54E7D24-7ADD-428F-8B75-90A396FA584F"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.Guidance,
                    UpdateClassificationName = "Guidance",
                    UpdateClassificationGuid = "9511D615-35B2-47BB-927F-F73D8E9260BB"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.SecurityUpdates,
                    UpdateClassificationName = "SecurityUpdates",
                    UpdateClassificationGuid = "0FA1201D-4330-4FA8-8AE9-B877473B6441"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.ServicePacks,
                    UpdateClassificationName = "ServicePacks",
                    UpdateClassificationGuid = "68C5B0A3-D1A6-4553-AE49-01D3A7827828"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.Tools,
                    UpdateClassificationName = "Tools",
                    UpdateClassificationGuid = "B4832BD8-E735-4761-8DAF-37F882276DAB"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.UpdateRollups,
                    UpdateClassificationName = "UpdateRollups",
                    UpdateClassificationGuid = "28BC880E-0592-4CBF-8F95-C79B17911D5F"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.Updates,
                    UpdateClassificationName = "Updates",
                    UpdateClassificationGuid = "CD5FFD1E-E932-4E3A-BF74-18BF0B1BBD83"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.Drivers,
                    UpdateClassificationName = "Drivers",
                    UpdateClassificationGuid = "EBFC1FC5-71A4-4F7B-9ACA-3B9A503104A0"
                },
                new DeviceUpdateClassification()
                {
                    UpdateClassification = UpdateClassification.FeatureUpdates,
                    UpdateClassificationName = "FeatureUpdates",
                    UpdateClassificationGuid = "3689BDC8-B205-4AF4-8D4A-A63924C5E9D5"
                }
            };
        }
    }
}
