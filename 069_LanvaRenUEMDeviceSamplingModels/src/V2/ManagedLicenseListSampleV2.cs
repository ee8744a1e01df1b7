/*
 * Defines license list samples in two forms. One list holds base ManagedLicenseEntry items; the
 * other holds ManagedLicenseEntryV2 items, which add an expiry and a license state, and the list
 * itself adds a Reset flag. Both report SampleTypes.ManagedLicense. Each appends its type and then
 * each entry's fields, in list order, to the caller's builder.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [System.Serializable]
    public class ManagedLicenseEntryV2 : ManagedLicenseEntry
    {
        /// <summary>
        /// Expiry and LicenseState are plain strings, kept as given with no parsing.
        /// </summary>
        public string Expiry { get; set; }
        public string LicenseState { get; set; }
        public ManagedLicenseEntryV2() : base()
        {
        }
    }

    [System.Serializable]
    public class ManagedLicenseListSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Because the list is typed to the base entry, V2 entries placed here contribute only
        /// their bundle identifier, content id and status to the sample string.
        /// </summary>
        public List<ManagedLicenseEntry> ManagedLicenseEntries { get; set; }
        public override SampleTypes SampleType => SampleTypes.ManagedLicense;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            if (ManagedLicenseEntries != null)
            {
                foreach (var entry in ManagedLicenseEntries)
                {
                    stringBuilder.Append(entry.BundleIdentifier);
                    stringBuilder.Append(entry.LicenseContentId);
                    stringBuilder.Append(entry.Status);
                }
            }
            return stringBuilder.ToString();
        }
    }

    [System.Serializable]
    public class ManagedLicenseListSampleV2 : InterrogatorTypedSample
    {
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool Reset { get; set; }
        public List<ManagedLicenseEntryV2> ManagedLicenseEntries { get; set; }
        public override SampleTypes SampleType => SampleTypes.ManagedLicense;

        /// <summary>
        /// Reset always appends "True" or "False" right after the type, so two samples with the
        /// same entries but different Reset values give different strings. Each entry then adds its
        /// two V2 fields before the three base ones. A null list leaves only the type and the flag.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(Reset);
            if (ManagedLicenseEntries != null)
            {
                foreach (var entry in ManagedLicenseEntries)
                {
                    stringBuilder.Append(entry.Expiry);
                    stringBuilder.Append(entry.LicenseState);
                    stringBuilder.Append(entry.BundleIdentifier);
                    stringBuilder.Append(entry.LicenseContentId);
                    stringBuilder.Append(entry.Status);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
