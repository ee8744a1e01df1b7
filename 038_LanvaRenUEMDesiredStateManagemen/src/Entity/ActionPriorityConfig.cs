/*
 * Holds one process-wide action priority configuration, grouped by device type. SetInstance must
 * run before Instance is read, or Instance throws InvalidOperationException.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public sealed class ActionPriorityConfig
    {
        /// <summary>
        /// Static and unsynchronized; each SetInstance call replaces the earlier configuration.
        /// </summary>
        private static ActionPriorityConfig instance;

        public static ActionPriorityConfig Instance => instance ?? throw new InvalidOperationException("ActionPriorityConfig is not initialized.");

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("actions")]
        public List<DeviceTypeActionPriority> Actions { get; set; }

        public static void SetInstance(ActionPriorityConfig config)
        {
            // Rejecting null means Instance never returns null once a configuration is set.
            instance = config ?? throw new ArgumentNullException(nameof(config));
        }
    }

    public class DeviceTypeActionPriority
    {
        [JsonPropertyName("devicetype")]
        public string DeviceType { get; set; }

        [JsonPropertyName("priorities")]
        public List<ActionPriority> Priorities { get; set; }
    }
}
