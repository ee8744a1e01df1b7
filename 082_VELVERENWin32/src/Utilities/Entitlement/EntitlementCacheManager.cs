/*
 * Stores an entitlement response as JSON in the 64-bit HKLM registry view, reads it back, and
 * keeps a UTC timestamp that decides when the cache is stale. CacheEntitlements writes both
 * values. TryGetCachedEntitlements deserializes the JSON. IsCacheUpdateRequired reads the
 * timestamp through GetLastUpdatedTime and checks it against a 230-minute window. All of them use
 * the same Entitlements subkey, and registry or parse failures are logged and returned as false or
 * null rather than thrown.
 */
using System;
using System.Globalization;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace VELVEREN.Win32.Utilities.Entitlement
{
    /// <summary>
    /// The entitlement cache implementation.
    /// </summary>
    public class EntitlementCacheManager : IManageEntitlementCache
    {
        /// <summary>
        /// The value for defining the time in minutes after which entilements should be requested again.
        /// </summary>
        private const int EntitlementCacheUpdateTime = 230;

        private readonly ILogger<EntitlementCacheManager> logger;
        private readonly IRegistryManager registryManager;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementCacheManager"/> class.
        /// </summary>
        /// <param name="registryManager">Registry instance</param>
        /// <param name="logger">Logger param</param>
        public EntitlementCacheManager(IRegistryManager registryManager, ILogger<EntitlementCacheManager> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <inheritdoc />
        public bool CacheEntitlements(ResourcesResponse resources)
        {
            try
            {
                // Blanks the token on the caller's own object before serializing, so both the
                // stored JSON and the passed-in instance end up with an empty Token.
                resources.Token = string.Empty;
                var resourcesString = JsonConvert.SerializeObject(resources);

                // Opens the 64-bit registry view explicitly, so the same HKLM location is used
                // whatever the bitness of the process; each method repeats this open.
                using var baseKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                // Opens the Entitlements subkey for writing, or creates it on first use when
                // OpenSubKey returns null.
                using var subKey = this.registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\DSM\Entitlements", true)
                             ?? this.registryManager.CreateSubKey(baseKey, @"SOFTWARE\LANVAREN\DSM\Entitlements");
                
                this.registryManager.SetValue(subKey, "EntitledResources", resourcesString);
                // Stores the write time as a round-trip ("o") UTC string, which GetLastUpdatedTime
                // parses back with the same format to decide staleness.
                this.registryManager.SetValue(subKey, "LastUpdatedTime", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to udpate registry cache for entitlements.");
            }

            // Reached only from the catch block; the try block always returns true.
            return false;
        }

        /// <inheritdoc />
        public bool TryGetCachedEntitlements(out ResourcesResponse resources)
        {
            // The out value stays null on every false return.
            resources = null;
            try
            {
                using var baseKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using var subKey = this.registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\DSM\Entitlements", true);

                if (subKey == null)
                {
                    this.logger.LogWarning("Cached Key for entilements does not exist.");
                    return false;
                }

                var resourcesString = this.registryManager.GetValue(subKey, "EntitledResources");

                // A missing value and a whitespace-only value are both treated as no cache.
                if (!string.IsNullOrWhiteSpace(resourcesString?.ToString()))
                {
                    resources = JsonConvert.DeserializeObject<ResourcesResponse>(resourcesString.ToString());
                    // The returned object has its ResourceActions emptied, so callers get the
                    // cached entitlements without any stored resource actions.
                    resources.ResourceActions?.Clear();
                    return true;
                }

                this.logger.LogWarning("Unable to find entitled resources in cache key, the resource string is empty.");
                return false;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to get entitlements from the cache.");
            }

            return false;
        }

        /// <inheritdoc />
        public bool IsCacheUpdateRequired()
        {
            var updatedTime = this.GetLastUpdatedTime();
            // Example: a value written at 10:00 UTC expires at 13:50, so a call at 13:49 returns
            // false and one at 13:50 or later returns true. A missing or unreadable timestamp
            // always forces an update.
            return updatedTime == null || updatedTime.Value.AddMinutes(EntitlementCacheUpdateTime) <= DateTime.UtcNow;
        }

        /// <summary>
        /// Gets the last updated time of entitlement resources. The updated time returned is UTC time.
        /// </summary>
        /// <returns>Returns the last updated time of entitled resources.</returns>
        private DateTime? GetLastUpdatedTime()
        {
            try
            {
                using var baseKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using var subKey = this.registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\DSM\Entitlements", true);

                if (subKey == null)
                {
                    this.logger.LogWarning("Cached Key for entilements does not exist.");
                    return null;
                }

                var updatedTimeString = this.registryManager.GetValue(subKey, "LastUpdatedTime");

                // RoundtripKind keeps the Utc kind carried by the "o" string, so the later
                // comparison with DateTime.UtcNow is between UTC values; a value that fails to
                // parse falls through to the warning just like an empty one.
                if (!string.IsNullOrWhiteSpace(updatedTimeString?.ToString()) && DateTime.TryParseExact(updatedTimeString.ToString(), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var updatedTime))
                {
                    return updatedTime;
                }

                this.logger.LogWarning("Unable to find updated time for entitlement cache, the value is empty");
                return null;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to get last updated  time  for entitlements cache.");
            }

            return null;
        }
    }
}
