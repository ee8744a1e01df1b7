using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Power and battery readings; nearly every field is nullable, so a value the device did not
    /// report stays distinct from zero.
    /// </summary>
    [Serializable]
    public class PowerSample: InterrogatorTypedSample
    {
        /// <summary>Gets the sample type.</summary>
        public override SampleTypes SampleType => SampleTypes.PowerSamples;

        /// <summary>
        ///     Specifies the AC line status of the system. If this member is 0, the system is running on
        ///     battery power.
        ///     If it is 1, the system is running on AC power, the value will be different per-platform
        /// </summary>
        public byte? ACLineStatus { get; set; }

        /// <summary>
        /// Derived view that is not serialized; a reported value outside the defined members maps
        /// to Unknown instead of an undefined cast.
        /// </summary>
        [JsonIgnore]
        public AcLineStatus? ACLineStatusEnum
        {
            get
            {
                // No reported value gives null, not Unknown.
                if (ACLineStatus == null)
                {
                    return null;
                }

                // For example, a reported value of 128 that is not a defined member of
                // AcLineStatus yields AcLineStatus.Unknown.
                return Enum.IsDefined(typeof(AcLineStatus), (int)ACLineStatus)
                    ? (AcLineStatus)(int)ACLineStatus
                    : new AcLineStatus?(AcLineStatus.Unknown);
            }
        }

        /// <summary>
        ///     If 0, use the values in <see cref="BatteryLifeTime" />
        ///     and <see cref="BatteryFullLifeTime" /> fields; any other value, use BackupBatteryBatteryLifeTime,
        ///     and BackupBatteryFullLifeTime field parameters.
        /// </summary>
        public byte? BackupBatteryFlag { get; set; }

        /// <summary>
        ///     Specifies the battery full charged lifetime in seconds or BATTERY_LIFE_UNKNOWN if unknown.  All devices should
        ///     support this field.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? BackupBatteryFullLifeTime { get; set; }

        /// <summary>
        ///     Specifies percentage of full battery remaining, with values ranging between 0 and 100, or
        ///     BATTERY_PERCENTAGE_UNKNOWN if unknown.  All devices should support this field.
        /// </summary>
        public byte? BackupBatteryLifePercent { get; set; }

        /// <summary>
        ///     Specifies the remaining battery life in seconds or BATTERY_LIFE_UNKNOWN if unknown.  All devices should support this
        ///     field.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? BackupBatteryLifeTime { get; set; }

        /// <summary>
        ///     Specifies the battery current voltage level
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? BackupBatteryVoltage { get; set; }

        /// <summary>
        ///     This bit, if set, indicates average battery current. Positive indicates io operation into the battery. value
        ///     returned is a 2 byte integer.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? BatteryAverageCurrent { get; set; }

        /// <summary>
        ///     Sampling interval current applicable to the BatteryAverageCurrent field. Value returned is a 4 byte unsigned
        ///     integer that represents the time in milliseconds.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? BatteryAverageInterval { get; set; }

        /// <summary>
        ///     Specify ASCII string indicating the Battery Chemistry if REQUEST_BATTERY_CHEMISTRY bit is set in BatteryFlag field.
        /// </summary>
        public byte? BatteryChemistry { get; set; }

        /// <summary>
        ///     This bit, if set, indicates instantaneous battery current. Positive indicates io operation into the battery. value
        ///     returned is a 2 byte integer.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? BatteryCurrent { get; set; }

        /// <summary>
        ///     Specifies the battery charging flag.
        /// </summary>
        public byte? BatteryFlag { get; set; }

        /// <summary>
        ///     Specifies the battery full charged lifetime in seconds or BATTERY_LIFE_UNKNOWN if unknown.  All devices should
        ///     support this field.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? BatteryFullLifeTime { get; set; }

        /// <summary>
        ///     Specifies the DC life percentage.
        /// </summary>
        public byte? BatteryLifePercent { get; set; }

        /// <summary>
        ///     Specifies the remaining battery life in seconds or BATTERY_LIFE_UNKNOWN if unknown.  All devices should support this
        ///     field.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? BatteryLifeTime { get; set; }

        /// <summary>
        ///     This is the current battery usage. Positive value indicates io operation into the battery. value returned is a 4
        ///     byte
        ///     integer in mAH.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? BatterymAHourConsumed { get; set; }

        /// <summary>
        ///     Specifies the battery current temperature
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int? BatteryTemperature { get; set; }

        /// <summary>
        ///     Specifies the battery current voltage level
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? BatteryVoltage { get; set; }

        /// <summary>
        ///     Battery capacity and performance health overall status.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? BatteryHealth { get; set; }

        /// <summary>
        ///     Battery capacity and performance health overall status.
        /// </summary>
        [JsonIgnore]
        public BatteryHealth? BatteryHealthStatus
        {
            // Derived from BatteryHealth and kept out of JSON.
            get
            {
                // A missing health value stays null; only an undefined number becomes Unknown.
                if (BatteryHealth == null)
                {
                    return null;
                }

                // Enum.IsDefined is given the boxed int, which matches when the enum's underlying
                // type is int.
                return Enum.IsDefined(typeof(BatteryHealth), BatteryHealth)
                    ? (BatteryHealth)BatteryHealth.Value
                    : new BatteryHealth?(Models.BatteryHealth.Unknown);
            }
        }

        /// <summary>
        ///     Battery capacity status in percentage.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? BatteryHealthPercentage { get; set; }

        /// <summary>
        ///     Battery capacity number of charge cycles.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? BatteryChargeCycle { get; set; }

        /// <summary>
        ///     Manufacture date of the battery (valid only for syncservice)
        /// </summary>
        public string BatteryManufactureDate { get; set; }

        /// <summary>
        ///     Serial number of the battery (valid only for syncservice)
        /// </summary>
        public string BatterySerialNumber { get; set; }

        /// <summary>
        ///     Part number of the battery (valid only for syncservice)
        /// </summary>
        public string BatteryPartNumber { get; set; }

        /// <summary>
        ///     Specifies the remaining battery capacity in mAh.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? RemainingCapacity { get; set; }

        /// <summary>
        ///     Contains the current voltage (in Volts) of the battery on a wake up sensor, the import aspect of
        ///     this property is that it is filled from data coming from a sensor, which means that PowerSample
        ///     must support being collected and populated from a sensor bank, instead of using only something such
        ///     as WMI or low level Win32 calls.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? SensorBatteryVoltage { get; set; }


        /// <summary>
        ///     Gets the sample value to compute hash.
        /// </summary>
        /// <returns>The sample value used to compute hash.</returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Every stored field is appended in a fixed order with no separators; the derived enum
            // views are left out, so they do not change the hash.
            stringBuilder.Append(SampleType);
            // A null nullable appends nothing, so an unreported value and one whose text runs into
            // its neighbour can produce the same string.
            stringBuilder.Append(ACLineStatus);
            stringBuilder.Append(BackupBatteryFlag);
            stringBuilder.Append(BackupBatteryFullLifeTime);
            stringBuilder.Append(BackupBatteryLifePercent);
            stringBuilder.Append(BackupBatteryLifeTime);
            stringBuilder.Append(BackupBatteryVoltage);
            stringBuilder.Append(BatteryAverageCurrent);
            stringBuilder.Append(BatteryAverageInterval);
            stringBuilder.Append(BatteryChemistry);
            stringBuilder.Append(BatteryCurrent);
            stringBuilder.Append(BatteryFlag);
            stringBuilder.Append(BatteryFullLifeTime);
            stringBuilder.Append(BatteryLifePercent);
            stringBuilder.Append(BatteryLifeTime);
            stringBuilder.Append(BatterymAHourConsumed);
            stringBuilder.Append(BatteryTemperature);
            stringBuilder.Append(BatteryVoltage);
            stringBuilder.Append(BatteryHealth);
            stringBuilder.Append(BatteryHealthPercentage);
            stringBuilder.Append(BatteryChargeCycle);
            stringBuilder.Append(BatteryManufactureDate);
            stringBuilder.Append(BatterySerialNumber);
            stringBuilder.Append(BatteryPartNumber);
            stringBuilder.Append(RemainingCapacity);
            // Float formatting follows the current culture, so the same voltage can produce
            // different text on machines with different cultures.
            stringBuilder.Append(SensorBatteryVoltage);
            // Returns the whole builder, including any earlier contents.
            return stringBuilder.ToString();
        }
    }
}
