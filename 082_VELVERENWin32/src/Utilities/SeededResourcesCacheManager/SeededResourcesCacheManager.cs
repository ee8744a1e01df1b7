/*
 * Caches seeded resources, grouped by resource type, as one JSON string in a registry value and
 * reads them back. Retrieve returns null both when nothing is cached and when reading or parsing
 * fails, so callers cannot tell these cases apart. Update skips the write when the serialized data
 * equals the stored string, and it reports success unless an exception occurs.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.Utilities.SeededResourcesCacheManager
{
    /// <summary>
    /// Class to manage the Seeded Resource Caching Mechanisms
    /// <remarks>
    /// Since the scope of seeded resources are at a <see cref="DeviceService"/> level, and not at machine level, 
    /// we have to cache these values in a machine level key - the implementation has to be updated, to either switch to Machine Scoped, 
    /// or String templates need to be replaced with current user's UID.
    /// </remarks>
    /// </summary>
    public class SeededResourcesCacheManager : IManageSeededResourcesCache
    {
        private readonly ILogger<SeededResourcesCacheManager> logger;
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Constructor
        /// </summary>
        public SeededResourcesCacheManager(
            IRegistryManager registryManager,
            ILogger<SeededResourcesCacheManager> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Retrieve from Registry
        /// <see cref="IManageSeededResourcesCache.Retrieve"/>
        /// </summary>
        public Dictionary<ResourceType, List<SeededResource>> Retrieve()
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                var subKey = registryManager.OpenSubKey(baseKey, $"SOFTWARE\\LANVAREN\\DSM\\SeededResources");
                // The default of null means a missing value is handled the same way as an empty
                // one below.
                var seededResourcesString = registryManager.GetValue<string>(subKey, "SeededResources", null);

                if (!string.IsNullOrWhiteSpace(seededResourcesString))
                {
                    // JSON written by Update deserializes back into the same dictionary shape,
                    // keyed by ResourceType.
                    return JsonConvert.DeserializeObject<Dictionary<ResourceType, List<SeededResource>>>(seededResourcesString.ToString());
                }

                logger.LogWarning("Could not find Seeded Resources Cache Value.");
                return null;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to retrieve Seeded Resources from registry.");
            }

            return null;
        }

        /// <summary>
        /// Update in Registry
        /// <see cref="IManageSeededResourcesCache.Update"/>
        /// </summary>
        public bool Update(Dictionary<ResourceType, List<SeededResource>> seededResources)
        {
            try
            {
                var value = JsonConvert.SerializeObject(seededResources);
                // The sub key is created if missing and opened writable, so the first Update also
                // sets up the cache location.
                var subKey = registryManager.CreateSubKey($"SOFTWARE\\LANVAREN\\DSM\\SeededResources", true);
                var existingValue = registryManager.GetValue(subKey, "SeededResources");

                if (!string.IsNullOrWhiteSpace(existingValue?.ToString()))
                {
                    // The comparison is on exact serialized text, so data that serializes
                    // differently, such as the same entries in another order, is written again.
                    if (value.Equals(existingValue.ToString()))
                    {
                        logger.LogDebug("Skipping update of seeded resources cache. The new value equals the existing value : {seededResourcesString}", value);

                        return true;
                    }
                    else
                        registryManager.DeleteValue(subKey, "SeededResources", false);
                }

                // Reached on the first write, or after the old value was deleted because the
                // content changed.
                registryManager.SetValue(subKey, "SeededResources", value);
                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to udpate registry cache for seeded resources.");
            }

            // False only after an exception; an unchanged value also counts as success.
            return false;
        }
    }
}
