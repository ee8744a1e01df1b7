/*
 * Decides whether two action metadata strings count as equal when the force_sync key is set aside.
 * Both strings are converted to key/value maps. ApplyExcludedMetadataRules strips the excluded
 * keys from both maps and reports whether the new metadata asks for a forced sync. A forced sync
 * makes the result a mismatch regardless of the other keys.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System;


namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class MetaDataUtility
    {
        private static readonly HashSet<string> ActionMetaDataComparisonExcludedKeys = new HashSet<string>
        {
            "force_sync"
        };

        public static bool DoesMetadataMatchWithExcludedKeyCriteria(string existingModelMetadata, string newModelMetadata)
        {
            if (string.IsNullOrWhiteSpace(existingModelMetadata) && string.IsNullOrWhiteSpace(newModelMetadata))
            {
                return true;
            }

            // Only an empty new side short-circuits here. An empty existing side with non-empty
            // new metadata falls through to conversion and comparison.
            if (!string.IsNullOrWhiteSpace(existingModelMetadata) && string.IsNullOrWhiteSpace(newModelMetadata))
            {
                return false;
            }

            var existingMetadataKVPairs = existingModelMetadata.ToDictionary();
            var newModelMetadataKVPairs = newModelMetadata.ToDictionary();

            // Exclusion runs only when the new map has entries, so with an empty new map
            // force_sync stays in the existing map for the comparison.
            if (newModelMetadataKVPairs.Count > 0)
            {
                var isForceSyncIncoming = ApplyExcludedMetadataRules(existingMetadataKVPairs, newModelMetadataKVPairs);

                if (isForceSyncIncoming)
                {
                    return false;
                }
            }

            // Example: existing {a:1, force_sync:false} and new {a:1} arrive here as {a:1} and
            // {a:1}.
            return existingMetadataKVPairs.Compare(newModelMetadataKVPairs);
        }

        private static bool ApplyExcludedMetadataRules(IDictionary<string, string> existingMetadataKVPairs, IDictionary<string, string> newModelMetadataKVPairs)
        {
            bool isForceSyncIncoming = false;

            foreach (var key in ActionMetaDataComparisonExcludedKeys)
            {
                // "true", "True" and "TRUE" all count as a forced sync; any other value is simply
                // discarded.
                if (key == "force_sync" && !isForceSyncIncoming &&
                    newModelMetadataKVPairs.TryGetValue(key, out var force_sync_value) &&
                    string.Equals(force_sync_value, bool.TrueString, StringComparison.OrdinalIgnoreCase))
                {
                    isForceSyncIncoming = true;
                }

                // Removes the key from both maps in place, which is why the comparison happens
                // afterwards on the same maps.
                existingMetadataKVPairs.Remove(key);
                newModelMetadataKVPairs.Remove(key);
            }

            return isForceSyncIncoming;
        }
    }

}
