/*
 * Application inventory sample whose hash covers the list source and every entry.
 * GetSampleValueToComputeHash joins the source and selected entry fields into one string. The two
 * GetComputedHash overloads instead hash the source and each entry separately through an inherited
 * helper and join the resulting byte arrays. The ref overload also records each entry's Base64
 * hash, keyed by identifier, so callers can compare entries one by one.
 */
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class ApplicationListSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Defaults to MDM; the validator checks that the value is a defined AppSampleSource
        /// member.
        /// </summary>
        public AppSampleSource AppListSampleSource { get; set; } = AppSampleSource.MDM;

        public List<ApplicationEntry> ApplicationEntries { get; set; } = [];

        /// <summary>
        ///     List of non-system application identifiers
        /// </summary>
        public List<string> NonSystemApplicationList { get; set; }

        /// <summary>
        ///     List of application identifiers
        /// </summary>
        public List<string> ApplicationsList { get; set; }

        /// <summary>
        ///     List of application versions
        /// </summary>
        public List<string> ApplicationVersionsList { get; set; }

        public override SampleTypes SampleType => SampleTypes.ApplicationListSamples;


        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Unlike the other samples shown, SampleType is not appended, so the text starts with
            // the source name.
            stringBuilder.Append(AppListSampleSource);

            // A null list hashes the source alone, giving the same text as an empty list.
            if (ApplicationEntries is not null)
            {
                // Values are appended back to back, nulls add nothing, booleans add True or False,
                // and enums add their names. The result depends on this field order and on the
                // order of entries in the list.
                foreach (ApplicationEntry application in ApplicationEntries)
                {
                    stringBuilder.Append(application.AppleApplicationSource);
                    stringBuilder.Append(application.AppSize);
                    stringBuilder.Append(application.AppVersionCode);
                    stringBuilder.Append(application.ApplicationUuid);
                    stringBuilder.Append(application.BuildVersion);
                    stringBuilder.Append(application.DynamicSize);
                    stringBuilder.Append(application.HasUpdateAvailable);
                    stringBuilder.Append(application.Identifier);
                    stringBuilder.Append(application.IsSystemApp);
                    stringBuilder.Append(application.IsUserInstalledApp);
                    stringBuilder.Append(application.Name);
                    stringBuilder.Append(application.NewVersion);
                    stringBuilder.Append(application.Version);
                    stringBuilder.Append(application.VersionHash);
                    stringBuilder.Append(application.IsProvisioningEnabled);
                    stringBuilder.Append(application.ApplicationType);
                    stringBuilder.Append(application.IsDeviceScopedApp);
                    stringBuilder.Append(application.ExternalVersionId);
                    stringBuilder.Append(application.IsEnriched);
                    stringBuilder.Append(application.InstalledDate);
                    stringBuilder.Append(application.InstalledLanguage);
                    stringBuilder.Append(application.InstalledLocation);
                    stringBuilder.Append(application.QuietUninstallString);
                    stringBuilder.Append(application.UnInstallString);
                    stringBuilder.Append(application.WingetId);
                    stringBuilder.Append(application.WingetSource);
                    stringBuilder.Append(application.ArchitectureType);
                    stringBuilder.Append(application.ReportedPublisher);
                    stringBuilder.Append(application.ReportedType);
                    stringBuilder.Append(application.WindowsAppArchitecture);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Computes the hash of this hash as well as the application entry hash list for later comparison.
        /// </summary>
        public virtual byte[] GetComputedHash(
            HashAlgorithm hashAlgorithm, StringBuilder stringBuilder,
            ref Dictionary<string, string> applicationEntryHashes)
        {
            // A null dictionary is replaced with a new one, and a supplied one is updated in
            // place. Duplicate identifiers keep the hash of the last entry, and a null Identifier
            // throws when it is used as a key.
            var currentApplicationEntryHashes = applicationEntryHashes ?? new Dictionary<string, string>();
            // ToArray forces the lazy SelectMany, so the dictionary is filled before it is
            // returned. The result is the source hash bytes followed by each entry's hash in list
            // order.
            var result = GetComputedHash(AppListSampleSource, hashAlgorithm, stringBuilder)
                .Concat(ApplicationEntries.SelectMany(application =>
                    {
                        var entryHash = GetComputedHash(application, hashAlgorithm, stringBuilder);
                        currentApplicationEntryHashes[application.Identifier] = Convert.ToBase64String(entryHash);
                        return entryHash;
                    }))
                .ToArray();

            // Assigned back through ref, so a caller that passed null receives the new dictionary.
            applicationEntryHashes = currentApplicationEntryHashes;
            return result;
        }

        public override byte[] GetComputedHash(HashAlgorithm hashAlgorithm, StringBuilder stringBuilder)
        {
            // Produces the same bytes as the ref overload, without recording the per-entry hashes.
            byte[] applicationListSampleHash = GetComputedHash(AppListSampleSource, hashAlgorithm, stringBuilder);

            IEnumerable<byte> appBytes = ApplicationEntries.SelectMany(application => GetComputedHash(application, hashAlgorithm, stringBuilder));

            return applicationListSampleHash.Concat(appBytes).ToArray();
        }

        internal sealed class Validator : AbstractValidator<ApplicationListSample>
        {
            private Validator()
            {
                // IsInEnum rejects values that name no AppSampleSource member, such as an integer
                // cast to the enum.
                RuleFor(s => s.AppListSampleSource).IsInEnum();
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
