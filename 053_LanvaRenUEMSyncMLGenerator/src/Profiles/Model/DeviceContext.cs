/*
 * Groups per-device values: model family, a Guid UUID, a provider id string and the OS build as an
 * int.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    using System;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;

    public class DeviceContext
    {
        public ModelFamily ModelFamily { get; set; }

        public Guid DeviceUuid { get; set; }

        public string ProviderId { get; set; }

        public int OSBuildVersion { get; set; }
    }
}
