/*
 * Defines the base versioned system sample: OS version numbers, processor details, device
 * identity, capacity and security patch fields, with several numeric and boolean properties bound
 * to custom JSON converters. GetSampleValueToComputeHash writes the sample type and then each
 * property, in declaration order, into a StringBuilder that the caller supplies. Later versions
 * inherit this method, and those that add fields call it first before appending their own. A
 * shared validator checks only CellularTechnology.
 */
using System;
using System.Text;

using LanvaRen.UEM.Extensions.Json;
using System.Text.Json.Serialization;
using FluentValidation;
using FluentValidation.Validators;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class SystemSampleV2 : InterrogatorTypedSample
    {
        #region -- property declarations --
        /// <summary>
        /// Returns the same sample type as SystemSample, so the two models cannot be told apart by
        /// this value alone.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.SystemSamples;

        /// <summary>
        /// System.Text.Json uses the named converter type for this property instead of its built-in
        /// number handling; the same holds for each attributed property below.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? PlatformID { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? OSVersionMajor { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? OSVersionMinor { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? OSVersionBuild { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? InstructionSet { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? ProcessorArchitecture { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? ProcessorLevel { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? ProcessorRevision { get; set; }

        public string OEMInfo { get; set; }

        public string PlatformType { get; set; }

        public CellularTechnology? CellularTechnology { get; set; }

        public string HardwareIdentifier { get; set; }

        public string DeviceName { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? DeviceCompromised { get; set; }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? DeviceCapacity { get; set; }

        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? AvailableDeviceCapacity { get; set; }

        public string ModemFirmwareVersion { get; set; }

        public string SerialNumber { get; set; }

        public string Manufacturer { get; set; }

        public DateTime? SecurityPatchDate { get; set; }

        public DateTime? SystemUpdateReceivedTime { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsSecurityPatchUpdate { get; set; }
        #endregion

        #region -- hash generation ---
        /// <summary>
        /// Values are appended with no separator, and nulls add nothing, so Major 1 with Minor 23
        /// and Major 12 with Minor 3 both produce the digits 123. Dates and floats are formatted
        /// with the current culture. The returned text also includes whatever the caller's builder
        /// already held.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Subclasses append after this prefix, so reordering, inserting or removing an append
            // here changes the string for every later version.
            stringBuilder.Append(SampleType);
            stringBuilder.Append(PlatformID);
            stringBuilder.Append(OSVersionMajor);
            stringBuilder.Append(OSVersionMinor);
            stringBuilder.Append(OSVersionBuild);
            stringBuilder.Append(InstructionSet);
            stringBuilder.Append(ProcessorArchitecture);
            stringBuilder.Append(ProcessorLevel);
            stringBuilder.Append(ProcessorRevision);
            stringBuilder.Append(OEMInfo);
            stringBuilder.Append(PlatformType);
            stringBuilder.Append(CellularTechnology);
            stringBuilder.Append(HardwareIdentifier);
            stringBuilder.Append(DeviceName);
            stringBuilder.Append(DeviceCompromised);
            stringBuilder.Append(DeviceCapacity);
            stringBuilder.Append(AvailableDeviceCapacity);
            stringBuilder.Append(ModemFirmwareVersion);
            stringBuilder.Append(SerialNumber);
            stringBuilder.Append(Manufacturer);
            stringBuilder.Append(SecurityPatchDate);
            stringBuilder.Append(SystemUpdateReceivedTime);
            stringBuilder.Append(IsSecurityPatchUpdate);
            return stringBuilder.ToString();
        }
        #endregion
        #region -- validator --

        internal sealed class Validator : AbstractValidator<SystemSampleV2>
        {
            internal static Validator Instance { get; } = new Validator();

            private Validator()
            {
                // IsInEnum rejects a value that is not a defined member of the enum. The When
                // clause skips the rule whenever the property is null, so an absent value passes.
                RuleFor(s => s.CellularTechnology)
                    .IsInEnum()
                    .WithName(nameof(CellularTechnology))
                    .When(s => s.CellularTechnology.HasValue);
            }
        }

        #endregion
    }
}
