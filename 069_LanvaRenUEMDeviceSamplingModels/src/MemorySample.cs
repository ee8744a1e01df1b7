/*
 * Holds memory and storage readings and derives kilobyte figures for six of them through one
 * private conversion. Each of those six raw counts is paired with a unit code. The KiloBytes
 * properties have only getters, so they are computed on each read from the current raw value and
 * unit, and System.Text.Json writes them with the rest. Every unit defaults to 8, and under that
 * unit the conversion divides the raw value by 1024. The string method appends only the raw values
 * and units, not the derived figures.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using LanvaRen.UEM.DeviceSampling.Models.V2;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [Serializable]
    public class MemorySample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.MemorySamples;

        /// <summary>
        /// AvailablePageFile, AvailableVirtual, MemoryLoad, TotalPageFile and TotalVirtual have no
        /// unit and no derived kilobyte figure.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? AvailablePageFile { get; set; }
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? AvailablePhysicalMemory { get; set; }

        /// <summary>
        /// The unit stays 8 when input omits it, so an AvailablePhysicalMemory of 2048 gives 2 in
        /// AvailablePhysicalMemoryKiloBytes.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<ushort>))]
        public ushort AvailablePhysicalMemoryUnit { get; set; } = 8;

        /// <summary>
        /// Read-only and recomputed on every get, so changing either AvailablePhysicalMemory or its
        /// unit changes this value right away.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<decimal?>))]
        public decimal? AvailablePhysicalMemoryKiloBytes => 
                    ConvertToKilobytes(AvailablePhysicalMemory, AvailablePhysicalMemoryUnit);

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? AvailableVirtual { get; set; }
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? MemoryLoad { get; set; }
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? TotalPageFile { get; set; }
        
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? TotalPhysicalMemory { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort>))]
        public ushort TotalPhysicalMemoryUnit { get; set; } = 8;

        [JsonConverter(typeof(NumberConverter<decimal?>))]
        public decimal? TotalPhysicalMemoryKiloBytes => 
                    ConvertToKilobytes(TotalPhysicalMemory, TotalPhysicalMemoryUnit);

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? TotalVirtual { get; set; }
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? TotalInternalStorage { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort>))]
        public ushort TotalInternalStorageUnit { get; set; } = 8;

        [JsonConverter(typeof(NumberConverter<decimal?>))]
        public decimal? TotalInternalStorageKiloBytes => 
                    ConvertToKilobytes(TotalInternalStorage, TotalInternalStorageUnit);

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? AvailableInternalStorage { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort>))]
        public ushort AvailableInternalStorageUnit { get; set; } = 8;

        [JsonConverter(typeof(NumberConverter<decimal?>))]
        public decimal? AvailableInternalStorageKiloBytes => 
                    ConvertToKilobytes(AvailableInternalStorage, AvailableInternalStorageUnit);

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? TotalExternalStorage { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort>))]
        public ushort TotalExternalStorageUnit { get; set; } = 8;

        [JsonConverter(typeof(NumberConverter<decimal?>))]
        public decimal? TotalExternalStorageKiloBytes => 
                    ConvertToKilobytes(TotalExternalStorage, TotalExternalStorageUnit);

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? AvailableExternalStorage { get; set; }

        [JsonConverter(typeof(NumberConverter<ushort>))]
        public ushort AvailableExternalStorageUnit { get; set; } = 8;

        [JsonConverter(typeof(NumberConverter<decimal?>))]
        public decimal? AvailableExternalStorageKiloBytes => 
                    ConvertToKilobytes(AvailableExternalStorage, AvailableExternalStorageUnit);

        /// <summary>
        /// Appends the sample type, then the raw values and units in a fixed order. Null values add
        /// nothing, while each unit always adds a number. The derived kilobyte properties are left
        /// out because they follow from the values and units already appended. Any content already
        /// in the builder is part of the returned text.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(AvailablePageFile);
            stringBuilder.Append(AvailablePhysicalMemory);
            stringBuilder.Append(AvailablePhysicalMemoryUnit);
            stringBuilder.Append(AvailableVirtual);
            stringBuilder.Append(MemoryLoad);
            stringBuilder.Append(TotalPageFile);
            stringBuilder.Append(TotalPhysicalMemory);
            stringBuilder.Append(TotalPhysicalMemoryUnit);
            stringBuilder.Append(TotalVirtual);
            stringBuilder.Append(TotalInternalStorage);
            stringBuilder.Append(TotalInternalStorageUnit);
            stringBuilder.Append(AvailableInternalStorage);
            stringBuilder.Append(AvailableInternalStorageUnit);
            stringBuilder.Append(TotalExternalStorage);
            stringBuilder.Append(TotalExternalStorageUnit);
            stringBuilder.Append(AvailableExternalStorage);
            stringBuilder.Append(AvailableExternalStorageUnit);
            return stringBuilder.ToString();
        }
        
        /// <summary>
        /// Scales by powers of 1024 according to the unit code: 8 divides by 1024, 9 returns the
        /// value, and 10, 11 and 12 multiply by 1024 once, twice and three times. For example, 3
        /// with unit 10 gives 3072, 2048 with unit 8 gives 2, and 1000 with unit 8 gives 0.9765625.
        /// A null value gives null before the unit is checked. Decimal arithmetic keeps fractions,
        /// and even uint.MaxValue times 1024 cubed, about 4.6e18, stays within decimal range.
        /// </summary>
        private decimal? ConvertToKilobytes(uint? value, ushort unit)
        {
            if (!value.HasValue)
                return null;
            switch(unit)
            {
                case 8: return value / 1024M;
                case 9: return value;
                case 10: return value * 1024M;
                case 11: return value * 1024M * 1024M;
                case 12: return value * 1024M * 1024M * 1024M;
                // An unrecognized unit such as 0 or 7 makes the kilobyte figure null even when the
                // raw value is present.
                default: return null;
            }
        }
    }
}
