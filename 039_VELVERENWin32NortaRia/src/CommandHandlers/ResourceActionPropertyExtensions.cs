using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Extension methods to get properties on resource action.
    /// Resource action is replaced with dictionary
    /// </summary>
    public static class ResourceActionPropertyExtensions
    {
        /// <summary>
        /// Extension method to get the optional property from resource action
        /// </summary>
        public static string GetPropertyValueOrDefault(this IDictionary<string, string> properties, string key, string defaultValue)
        {  
            /// To maintain same behaviour as resource action for both properties and propertiesToDelete used else part
            if(properties == null || false == properties.TryGetValue(key, out string value) || string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Get Profile Execution Context using Profile props from resource action
        /// </summary>
        public static ProfileExecutionContext GetProfileExecutionContext(this IDictionary<string, string> properties)
        {
            var context = properties.GetPropertyValueOrDefault("context", "Device");

            return context.Equals("User", StringComparison.OrdinalIgnoreCase)
                   ? ProfileExecutionContext.User
                   : ProfileExecutionContext.Device;
        }

        /// <summary>
        /// Determines whether the current profile contains a WinRT Profile Property
        /// </summary>
        public static bool HasWinRTCredentialsPayload(this IDictionary<string, string> properties, string payloadTypes)
        {
            return string.IsNullOrWhiteSpace(payloadTypes)
                ? false
                : payloadTypes.Split(',').Any(p => p.Trim().Equals("com.lanvaren.winrt.certificate", StringComparison.OrdinalIgnoreCase));
        }
    }
}
