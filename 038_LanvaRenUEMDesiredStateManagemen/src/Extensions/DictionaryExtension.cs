/*
 * Tests two string dictionaries for equal contents, comparing values without regard to case.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class DictionaryExtension
    {
        /// <summary>
        /// Compare two dictionaries.
        /// </summary>
        /// <param name="sourceKVPairs">this.</param>
        /// <param name="compareToKVPairs">compare with other.</param>
        /// <returns>bool.</returns>
        public static bool Compare(this IDictionary<string, string> sourceKVPairs, IDictionary<string, string> compareToKVPairs)
        {
            // Equal counts, plus every source key being found in compareToKVPairs using that
            // dictionary's comparer, make the key sets match. Values are then compared ordinally
            // ignoring case, so {"a":"X"} equals {"a":"x"}.
            if (sourceKVPairs.Count != compareToKVPairs.Count)
            {
                return false;
            }

            foreach (var sourceKVPair in sourceKVPairs)
            {
                if (!compareToKVPairs.TryGetValue(sourceKVPair.Key, out var compareWithValue))
                {
                    return false;
                }
                else if (!string.Equals(compareWithValue, sourceKVPair.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
