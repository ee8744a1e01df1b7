/*
 * Plain record pairing a bundle identifier and license content id with a managed status.
 */
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class ManagedLicenseEntry
    {
        public string BundleIdentifier { get; set; }

        public string LicenseContentId { get; set; }

        public ManagedStatus Status { get; set; }
    }
}
