/*
 * Models a standalone system sample. It shares the OS and processor fields of SystemSampleV2 and
 * adds label-printing status data: firmware, media and ribbon lengths, label and job counts, head
 * temperature and fault flags. It reports the same sample type as SystemSampleV2 but sits outside
 * the V2 to V10 inheritance chain. Its hash method writes the sample type and then each property,
 * in declaration order, into the caller's StringBuilder, and returns the builder's full text.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public sealed class SystemSample : InterrogatorTypedSample
    {
        #region -- property declarations --
        public override SampleTypes SampleType => SampleTypes.SystemSamples;

        /// <summary>
        /// Each JsonConverter attribute sends that property through the named converter type during
        /// System.Text.Json serialization. Strings and DateTime values use the default handling.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? PlatformID{ get; set; }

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

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? SystemIntegrityProtectionEnabled { get; set; }

        public string FirmwareVersion { get; set; }

        public string MediaSupply { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsCoverOpen { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? TotalLabelCount { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? TotalPrintLength { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? JobsPrinted { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? JobsToPrint { get; set; }

        public string MediaLowWarning { get; set; }

        public string MediaPartNumber { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? UserLabelCount { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? NetMediaLength { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? NetRibbonLength { get; set; }

        /// <summary>
        /// Appended through its object form, so the date text follows the current culture's format,
        /// and a null date adds nothing.
        /// </summary>
        public DateTime? FirmwareDate { get; set; }

        /// <summary>
        /// The appended text of this float also depends on the current culture's decimal separator;
        /// for example, 41.5 can become 41,5.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? HeadTemperatureCelsius { get; set; }

        public string HeadLatch { get; set; }

        public string DevicePause { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsPaperOut { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsRibbonOut { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsHeadTooHot { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsCutterJammed { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsPrinterPaused { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsBatteryLow { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsMediaLow { get; set; }

        #endregion

        #region -- hash generation ---
        /// <summary>
        /// No separators are inserted and null values add nothing. So IsPaperOut true with
        /// IsRibbonOut null appends the same True as IsPaperOut null with IsRibbonOut true. Moving,
        /// adding or removing an append changes the string.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The sample type comes first, so this prefix matches SystemSampleV2's layout through
            // PlatformType.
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
            // From here on the fields differ from SystemSampleV2, whose eleventh append after the
            // sample type is CellularTechnology.
            stringBuilder.Append(SystemIntegrityProtectionEnabled);
            stringBuilder.Append(FirmwareVersion);
            stringBuilder.Append(MediaSupply);
            stringBuilder.Append(IsCoverOpen);
            stringBuilder.Append(TotalLabelCount);
            stringBuilder.Append(TotalPrintLength);
            stringBuilder.Append(JobsPrinted);
            stringBuilder.Append(JobsToPrint);
            stringBuilder.Append(MediaLowWarning);
            stringBuilder.Append(MediaPartNumber);
            stringBuilder.Append(UserLabelCount);
            stringBuilder.Append(NetMediaLength);
            stringBuilder.Append(NetRibbonLength);
            stringBuilder.Append(FirmwareDate);
            stringBuilder.Append(HeadTemperatureCelsius);
            stringBuilder.Append(HeadLatch);
            stringBuilder.Append(DevicePause);
            stringBuilder.Append(IsPaperOut);
            stringBuilder.Append(IsRibbonOut);
            stringBuilder.Append(IsHeadTooHot);
            stringBuilder.Append(IsCutterJammed);
            stringBuilder.Append(IsPrinterPaused);
            stringBuilder.Append(IsBatteryLow);
            stringBuilder.Append(IsMediaLow);
            // Returns the builder's complete text, including anything the caller placed in it
            // before the call.
            return stringBuilder.ToString();
        }
        #endregion
    }
}
