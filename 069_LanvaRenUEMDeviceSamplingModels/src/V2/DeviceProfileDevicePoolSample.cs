using System.Collections.Generic;
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// One profile on the device. SampleTime and TransmitTime are never put into the pool sample
    /// hash.
    /// </summary>
    [Serializable]
    public class DeviceProfileDevicePoolEntry
    {
        /// <summary>
        /// Check if the profile is managed or unmanaged or internal. Eg: app restrictions and app configurations
        /// are not managed.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsManaged { get; set; }

        /// <summary>
        /// Profile version
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? ProfileVersion { get; set; }

        /// <summary>
        /// Whether the profile is installed successfully or not.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? InstalledStatusID { get; set; }

        /// <summary>
        /// Whether the profile (CMS) is encrypted or not.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsEncrypted { get; set; }

        /// <summary>
        /// Display name of the profile
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The list of signing certificates of the profile.
        /// </summary>
        public List<DeviceCertificateEntity> SigningCertificateList { get; set; }

        /// <summary>
        /// The profile sample generation timestamp
        /// </summary>
        public DateTime SampleTime { get; set; }

        /// <summary>
        /// Whether a removal code was given or not.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool HasRemovalPasscode { get; set; }

        /// <summary>
        /// The time at which the sample was transmitted to the server.
        /// </summary>
        public DateTime TransmitTime { get; set; }
    }

    /// <summary>
    /// Profile pool sample. The hash covers the package id, the unmanaged flag and each entry with
    /// its signing certificates.
    /// </summary>
    [Serializable]
    public class DeviceProfileDevicePoolSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.DeviceProfileDevicePool;

        public string ApplicationPackageId { get; set; }

        /// <summary>
        /// List of source + payload keys that determines if an unmanaged device profile needs to be sampled.
        /// This list is the main driver that determines the profiles that are assigned to internal apps on
        /// an installed device.
        /// </summary>
        public List<DeviceProfileDevicePoolEntry> DeviceProfileDevicePoolEntries { get; set; }

        /// <summary>
        /// This flag indicates whether unmanaged profiles need to be collected and sampled. This flag helps in
        /// processing unmanaged (App restriction, App configuration, internal apps) profile payloads.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool CollectUnmanagedProfiles { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(ApplicationPackageId);
            // Appends "True" or "False" as text.
            stringBuilder.Append(CollectUnmanagedProfiles);
            if (DeviceProfileDevicePoolEntries == null)
                return stringBuilder.ToString();

            foreach (var deviceProfileDevicePoolEntry in DeviceProfileDevicePoolEntries)
            {
                stringBuilder.Append(deviceProfileDevicePoolEntry.IsManaged);
                stringBuilder.Append(deviceProfileDevicePoolEntry.ProfileVersion);
                stringBuilder.Append(deviceProfileDevicePoolEntry.InstalledStatusID);
                stringBuilder.Append(deviceProfileDevicePoolEntry.IsEncrypted);
                stringBuilder.Append(deviceProfileDevicePoolEntry.DisplayName);
                // A profile with no certificate list adds no certificate text.
                if (deviceProfileDevicePoolEntry.SigningCertificateList != null)
                {
                    foreach (var deviceCertificateEntity in deviceProfileDevicePoolEntry.SigningCertificateList)
                    {
                        // Certificate bytes are appended one by one as decimal text, so byte
                        // boundaries are lost in the string.
                        stringBuilder.Append(deviceCertificateEntity.ID);
                        stringBuilder.Append(deviceCertificateEntity.Uuid);
                        stringBuilder.Append(deviceCertificateEntity.IsLoaded);
                        if (deviceCertificateEntity.Data != null)
                        foreach (var b in deviceCertificateEntity.Data)
                        stringBuilder.Append(b);
                    }
                }

                stringBuilder.Append(deviceProfileDevicePoolEntry.HasRemovalPasscode);
            }

            return stringBuilder.ToString();
        }
    }
}
