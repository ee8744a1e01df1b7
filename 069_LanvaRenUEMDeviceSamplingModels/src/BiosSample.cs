/*
 * Describes one BIOS and power snapshot of a device: firmware settings, battery health and charge
 * limits, and peak shift times for each weekday, nearly all nullable. The nested Validator checks
 * only the two enum fields, and only when they hold a value. GetSampleValueToComputeHash writes
 * the sample type and then every property declared here into a StringBuilder, in declaration
 * order, for hashing. The JsonConverter attributes are the System.Text.Json ones through the alias
 * at the top, so NumberConverter and BooleanConverter apply when that serializer reads or writes
 * the sample.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System;
using LanvaRen.UEM.Extensions.Json;
using System.Text;

using System.Text.Json;
using FluentValidation;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
#nullable enable annotations

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [Serializable]
    public class BiosSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Built once through the private constructor and reached only through Instance.
        /// </summary>
        internal sealed class Validator : AbstractValidator<BiosSample>
        {
            private Validator()
            {
                // IsInEnum fails a value cast from a number that BootMode does not define; the
                // When clause lets null pass, since the field is optional.
                RuleFor(s => s.BootMode).IsInEnum().When(s => s.BootMode.HasValue).WithName("BootMode");
                // Same check for PrimaryBatteryCharge against the values
                // BatteryChargeConfiguration defines.
                RuleFor(s => s.PrimaryBatteryCharge).IsInEnum().When(s => s.PrimaryBatteryCharge.HasValue).WithName("PrimaryBatteryCharge");
            }
            /// <summary>
            /// Created once, when Validator's static members are first touched, and shared by every
            /// caller.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
        /// <summary>
        /// Appended first in the hash text, so samples of different types whose field text matches
        /// still give different text.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.BiosSample;


        public string? AssetTag{get;set;}

        /// <summary>
        /// Decimal keeps the scale it was parsed with, so 85.0 and 85 append as different text and
        /// hash differently.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<decimal?>))]
        public decimal? BatteryHealthPercentage{get;set;}

        public string? BatteryHealthStatus{get;set;}

        public string? BiosVersion{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? Bluetooth{get;set;}

        public BootMode? BootMode{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? CellularRadio{get;set;}

        public string? ConfigurationPackages{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? CpuVirtualization{get;set;}

        public string? CustomValues{get;set;}

        [JsonConverter(typeof(NumberConverter<int>))]
        public int DesignCapacity{get;set;}

        public DateTime? FirstPowerOnDate{get;set;}

        public DateTime? FridayPeakShiftChargeStart{get;set;}

        public DateTime? FridayPeakShiftEnd{get;set;}

        public DateTime? FridayPeakShiftStart{get;set;}

        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? FullChargeCapacity{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? Gps{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? LegacyOptionRoms{get;set;}

        public DateTime? ManufactureDate{get;set;}

        public string? Manufacturer{get;set;}

        public string? Model{get;set;}

        public DateTime? MondayPeakShiftChargeStart{get;set;}

        public DateTime? MondayPeakShiftEnd{get;set;}

        public DateTime? MondayPeakShiftStart{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? PeakShift{get;set;}

        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? PeakShiftBatteryThreshold{get;set;}

        public BatteryChargeConfiguration? PrimaryBatteryCharge{get;set;}

        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? PrimaryBatteryCustomChargeStartLimit{get;set;}

        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? PrimaryBatteryCustomChargeStopLimit{get;set;}

        public DateTime? SaturdayPeakShiftChargeStart{get;set;}

        public DateTime? SaturdayPeakShiftEnd{get;set;}

        public DateTime? SaturdayPeakShiftStart{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? SecureBoot{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? SmartReporting{get;set;}

        public DateTime? SundayPeakShiftChargeStart{get;set;}

        public DateTime? SundayPeakShiftEnd{get;set;}

        public DateTime? SundayPeakShiftStart{get;set;}

        public DateTime? ThursdayPeakShiftChargeStart{get;set;}

        public DateTime? ThursdayPeakShiftEnd{get;set;}

        public DateTime? ThursdayPeakShiftStart{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? TpmChip{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? TrustedExecution{get;set;}

        public DateTime? TuesdayPeakShiftChargeStart{get;set;}

        public DateTime? TuesdayPeakShiftEnd{get;set;}

        public DateTime? TuesdayPeakShiftStart{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? UsbBootSupport{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? VirtualizationIo{get;set;}

        public DateTime? WarrantyEndDate{get;set;}

        public DateTime? WednesdayPeakShiftChargeStart{get;set;}

        public DateTime? WednesdayPeakShiftEnd{get;set;}

        public DateTime? WednesdayPeakShiftStart{get;set;}

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? WirelessLan{get;set;}

        /// <summary>
        /// Appends to the builder it is given without clearing it, so the returned text includes
        /// anything the caller had already put there.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Values are joined with no separators, and nulls append nothing. A null AssetTag with
            // BatteryHealthPercentage 5 gives the same text for those two fields, "5", as AssetTag
            // "5" with the percentage null.
            stringBuilder.Append(SampleType);
            stringBuilder.Append(this.AssetTag);
            stringBuilder.Append(this.BatteryHealthPercentage);
            stringBuilder.Append(this.BatteryHealthStatus);
            stringBuilder.Append(this.BiosVersion);
            // Nullable bools and enums go through Append(object): true becomes "True", an enum
            // becomes its member name, and null adds nothing.
            stringBuilder.Append(this.Bluetooth);
            stringBuilder.Append(this.BootMode);
            stringBuilder.Append(this.CellularRadio);
            stringBuilder.Append(this.ConfigurationPackages);
            stringBuilder.Append(this.CpuVirtualization);
            stringBuilder.Append(this.CustomValues);
            // DesignCapacity is the only field that is not nullable, so it always adds text, "0"
            // when never set.
            stringBuilder.Append(this.DesignCapacity);
            // DateTime values use the current culture's format, so the same dates can give
            // different text on differently configured machines.
            stringBuilder.Append(this.FirstPowerOnDate);
            stringBuilder.Append(this.FridayPeakShiftChargeStart);
            stringBuilder.Append(this.FridayPeakShiftEnd);
            stringBuilder.Append(this.FridayPeakShiftStart);
            stringBuilder.Append(this.FullChargeCapacity);
            stringBuilder.Append(this.Gps);
            stringBuilder.Append(this.LegacyOptionRoms);
            stringBuilder.Append(this.ManufactureDate);
            stringBuilder.Append(this.Manufacturer);
            stringBuilder.Append(this.Model);
            stringBuilder.Append(this.MondayPeakShiftChargeStart);
            stringBuilder.Append(this.MondayPeakShiftEnd);
            stringBuilder.Append(this.MondayPeakShiftStart);
            stringBuilder.Append(this.PeakShift);
            stringBuilder.Append(this.PeakShiftBatteryThreshold);
            stringBuilder.Append(this.PrimaryBatteryCharge);
            stringBuilder.Append(this.PrimaryBatteryCustomChargeStartLimit);
            stringBuilder.Append(this.PrimaryBatteryCustomChargeStopLimit);
            stringBuilder.Append(this.SaturdayPeakShiftChargeStart);
            stringBuilder.Append(this.SaturdayPeakShiftEnd);
            stringBuilder.Append(this.SaturdayPeakShiftStart);
            stringBuilder.Append(this.SecureBoot);
            stringBuilder.Append(this.SmartReporting);
            stringBuilder.Append(this.SundayPeakShiftChargeStart);
            stringBuilder.Append(this.SundayPeakShiftEnd);
            stringBuilder.Append(this.SundayPeakShiftStart);
            stringBuilder.Append(this.ThursdayPeakShiftChargeStart);
            stringBuilder.Append(this.ThursdayPeakShiftEnd);
            stringBuilder.Append(this.ThursdayPeakShiftStart);
            stringBuilder.Append(this.TpmChip);
            stringBuilder.Append(this.TrustedExecution);
            stringBuilder.Append(this.TuesdayPeakShiftChargeStart);
            stringBuilder.Append(this.TuesdayPeakShiftEnd);
            stringBuilder.Append(this.TuesdayPeakShiftStart);
            stringBuilder.Append(this.UsbBootSupport);
            stringBuilder.Append(this.VirtualizationIo);
            stringBuilder.Append(this.WarrantyEndDate);
            stringBuilder.Append(this.WednesdayPeakShiftChargeStart);
            stringBuilder.Append(this.WednesdayPeakShiftEnd);
            stringBuilder.Append(this.WednesdayPeakShiftStart);
            stringBuilder.Append(this.WirelessLan);

            // Returns the whole builder, earlier content included.
            return stringBuilder.ToString();
        }
    }
}
