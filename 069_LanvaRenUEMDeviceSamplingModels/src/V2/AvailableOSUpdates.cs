/*
 * Describes one OS update offered to a device: product identity, version and build, sizes, apps to
 * close, and update flags. Numbers and booleans are read through the custom converters, and two
 * kilobyte sizes are computed from the raw float sizes.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class AvailableOSUpdates
    {
        public string ProductKey { get; set; }

        public string HumanReadableName { get; set; }

        public string ProductName { get; set; }

        public string Version { get; set; }

        public string Build { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsPreview { get; set; }

        [JsonConverter(typeof(NumberConverter<float>))]
        public float InstallSize { get; set; }

        /// <summary>
        /// Read-only and computed from InstallSize; 2048 gives 2. The float is converted to decimal
        /// before dividing, and a NaN or out-of-range float makes that conversion throw
        /// OverflowException.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<decimal>))]
        public decimal InstallSizeKiloBytes => (decimal)InstallSize / 1024m;

        [JsonConverter(typeof(NumberConverter<float>))]
        public float DownloadSize { get; set; }

        [JsonConverter(typeof(NumberConverter<decimal>))]
        public decimal DownloadSizeKiloBytes => (decimal)DownloadSize / 1024m;

        /// <summary>
        /// No converter or ignore condition is set, so a null list is written as null.
        /// </summary>
        public List<string> AppIdentifiersToClose { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsCritical { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsConfigurationDataUpdate { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsFirmwareUpdate { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool RestartRequired { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool AllowsInstallLater { get; set; }
    }
}
