using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.SystemUpdates
{
    /// <summary>
    /// The base (system) update sample.
    /// </summary>
    [Serializable]
    public class SystemUpdateSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Gets the instance of <see cref="SampleTypes.Unknown"/>.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.Unknown;

        /// <summary>
        /// Gets or sets the system update entires.
        /// </summary>
        public List<SystemUpdateEntry> SystemUpdateEntries { get; set; }

        /// <summary>
        /// Gets or sets the device name in a user friendly format e.g. a given device name or enrollment user/group name. 
        /// </summary>
        public string DeviceFriendlyName { get; set; }

        /// <summary>
        /// Gets or sets the device manufacturer name e.g. Samsung, LG.
        /// </summary>
        public string DeviceManufacturer { get; set; }

        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        public string DeviceModel { get; set; }

        /// <summary>
        /// Gets or sets the display name of the operating system e.g. Android 9.0, Windows 10.
        /// </summary>
        public string OSDisplayName { get; set; }

        /// <summary>
        ///  Gets or sets The processor architecture in string e.g. Intel x64, x32, AMD, etc.
        /// </summary>
        public string OSProcessorArchitecture { get; set; }

        /// <summary>
        ///  Gets or sets the Android or iOS version.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? OSVersionBuild { get; set; }

        /// <summary>
        ///  Gets or sets the Display name of the operating system version formatted as the variable osVersion e.g. 6.0.1, 7.1.2.
        /// </summary>
        public string OSVersionDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the WindowsUpdate revision number e.g. 1557.
        /// </summary>
        public string OSVersionRevision { get; set; }

        /// <summary>
        /// Gets or sets the device update server.
        /// </summary>
        public UpdateServer UpdateServer { get; set; }

        /// <summary>
        /// Gets the value of this instance to compute hash.
        /// </summary>
        /// <param name="stringBuilder"> StringBuilder instanace. </param>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The sample type goes first, so that samples of different types with the same entries
            // still give different text.
            stringBuilder.Append(SampleType);
            // A null list yields only the sample type, and so does an empty list. Both hash the
            // same way, so null and empty cannot be told apart from the hash.
            if (SystemUpdateEntries == null)
            {
                return stringBuilder.ToString();
            }

            foreach (SystemUpdateEntry allComplianceStatusRequest in SystemUpdateEntries)
            {
                // The append order is part of the hash input, so reordering, adding or removing an
                // append changes the hash of every stored sample. Null strings and nulls in
                // nullable values append nothing, so adjacent fields can run together. For
                // example, "ab" followed by null gives the same text as null followed by "ab".
                stringBuilder.Append(allComplianceStatusRequest.ArticleId);
                stringBuilder.Append(allComplianceStatusRequest.Build);
                stringBuilder.Append(allComplianceStatusRequest.Category);
                stringBuilder.Append(allComplianceStatusRequest.Description);
                stringBuilder.Append(allComplianceStatusRequest.InstalledAt);
                stringBuilder.Append(allComplianceStatusRequest.IsRebootNeeded);
                stringBuilder.Append(allComplianceStatusRequest.Platform);
                stringBuilder.Append(allComplianceStatusRequest.ReleaseDate);
                stringBuilder.Append(allComplianceStatusRequest.Revision);
                stringBuilder.Append(allComplianceStatusRequest.Size);
                stringBuilder.Append(allComplianceStatusRequest.Source);
                stringBuilder.Append(allComplianceStatusRequest.Status);
                stringBuilder.Append(allComplianceStatusRequest.UpdateType);
                stringBuilder.Append(allComplianceStatusRequest.Title);
                stringBuilder.Append(allComplianceStatusRequest.UpdateIdentifier);
                stringBuilder.Append(allComplianceStatusRequest.Version);
                // The device fields are appended once per entry, not once per sample. With an
                // empty list they never reach the hash, and with two entries they appear twice.
                stringBuilder.Append(DeviceFriendlyName);
                stringBuilder.Append(DeviceManufacturer);
                stringBuilder.Append(DeviceModel);
                stringBuilder.Append(OSDisplayName);
                stringBuilder.Append(OSProcessorArchitecture);
                stringBuilder.Append(OSVersionBuild);
                stringBuilder.Append(OSVersionDisplayName);
                stringBuilder.Append(OSVersionRevision);
                stringBuilder.Append(UpdateServer);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Value validator for <see cref="SystemUpdateSample"/>.
        /// </summary>
        internal sealed class Validator : AbstractValidator<SystemUpdateSample>
        {
            /// <summary>
            /// Initializes static members of the <see cref="Validator" /> class.
            /// </summary>
            static Validator()
            {
                // A single instance is built once per process and shared, because the rules are
                // fixed at construction.
                Instance = new Validator();
            }

            private Validator()
            {
                // Without this guard a null list would have no entries to check. With it, a null
                // list is accepted without error, and only a non-null list has each entry
                // validated.
                When(s => s.SystemUpdateEntries != null, () =>
                {
                    RuleForEach(s => s.SystemUpdateEntries).SetValidator(SystemUpdateEntry.Validator.Instance);
                });
            }

            /// <summary>
            /// Gets the shared instance of this <see cref="Validator"/>.
            /// </summary>
            internal static SystemUpdateSample.Validator Instance { get; }
        }
    }
}
