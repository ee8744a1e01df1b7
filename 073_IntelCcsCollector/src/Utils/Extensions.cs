using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Ccs.Client.Abstractions;
using Newtonsoft.Json;

namespace Intel.Ccs.Collector.Utils;

/// <summary>
/// Helper functions for the collector module
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Tries to convert an object to a JSON object
    /// </summary>
    /// <typeparam name="T">The type of the object</typeparam>
    /// <param name="settings">The object to convert</param>
    /// <param name="value">The converted object</param>
    public static bool TryGet<T>(this object settings, out T value) where T : class
    {
        value = default;
        try
        {
            // Serializes with System.Text.Json and reads back with Newtonsoft, turning an untyped
            // object into T; any failure in either step gives false.
            var jsonString = System.Text.Json.JsonSerializer.Serialize(settings);
            value = JsonConvert.DeserializeObject<T>(jsonString);
        }
        catch
        {
            return false;
        }

        return true;
    }
    
    public static Dictionary<string, Dictionary<string, T>> MergeDictionaries<T>(
        this Dictionary<string, Dictionary<string, T>> primaryDict,
        Dictionary<string, Dictionary<string, T>> secondaryDict)
    {
        // If either side is null or empty the other is returned as is, not intersected. For
        // example, an empty primary with a non-empty secondary returns the secondary whole.
        if (primaryDict == null || primaryDict.Count == 0) return secondaryDict;
        if (secondaryDict == null || secondaryDict.Count == 0) return primaryDict;

        var mergedDict = new Dictionary<string, Dictionary<string, T>>();

        // Otherwise only outer keys present on both sides are kept, with the inner entries whose
        // keys and values match. Outer keys whose inner set ends up empty are dropped.
        foreach (var keys in primaryDict.Keys.Intersect(secondaryDict.Keys))
        {
            var mergedInnerDict = new Dictionary<string, T>();
            var primaryInnerDict = primaryDict[keys];
            var secondaryInnerDict = secondaryDict[keys];

            foreach (var innerKeys in primaryInnerDict.Keys.Intersect(secondaryInnerDict.Keys))
            {
                // Values are compared by default equality first, then by their JSON form, so
                // nested objects or arrays with the same content also survive.
                if (ValuesEqual(primaryInnerDict[innerKeys], secondaryInnerDict[innerKeys]))
                {
                    mergedInnerDict[innerKeys] = primaryInnerDict[innerKeys];
                }
            }

            if (mergedInnerDict.Count > 0)
            {
                mergedDict[keys] = mergedInnerDict;
            }
        }

        return mergedDict;
    }

    private static bool ValuesEqual<T>(T first, T second)
    {
        if (EqualityComparer<T>.Default.Equals(first, second)) return true;
        if (first == null || second == null) return false;
        return JsonConvert.SerializeObject(first) == JsonConvert.SerializeObject(second);
    }
    
    public static Dictionary<TKey, TValue> MergeDictionaries<TKey, TValue>(
        this Dictionary<TKey, TValue> primaryDictionary,
        Dictionary<TKey, TValue> secondaryDictionary,
        Func<IEnumerable<TValue>, TValue> mergeFunction)
    {
        // One null side returns the other dictionary itself, not a copy.
        if (primaryDictionary == null)
            return secondaryDictionary;
        if (secondaryDictionary == null)
            return primaryDictionary;

        // mergeFunction gets one value for a key found on one side and two for a key found on
        // both, in primary-then-secondary order.
        return primaryDictionary.Concat(secondaryDictionary)
            .GroupBy(pair => pair.Key)
            .ToDictionary(
                pairs => pairs.Key, 
                pairs => mergeFunction(pairs.Select(pair => pair.Value))
            );
    }
    
    /// <summary>
    /// Both dictionaries must be non-null, or this throws. A key missing on one side counts as an
    /// empty list, so an intersection drops that key's values. For example, {a:[x]} with {} gives
    /// {a:[]}.
    /// </summary>
    public static Dictionary<string, List<string>> MergeLists(this Dictionary<string, List<string>> primaryDict, Dictionary<string, List<string>> secondaryDict, bool isUnion)
    {
        var output = new Dictionary<string, List<string>>();
        var allKeys = new HashSet<string>(primaryDict.Keys.Concat(secondaryDict.Keys));

        foreach (var key in allKeys)
        {
            List<string> list1 = new List<string>();
            if (primaryDict.TryGetValue(key, out List<string> primaryList))
            {
                list1 = primaryList;
            }

            List<string> list2 = new List<string>();
            if (secondaryDict.TryGetValue(key, out List<string> secondaryList))
            {
                list2 = secondaryList;
            }

            if (isUnion)
            {
                // Union and Intersect also remove duplicates within each list.
                output[key] = list1.Union(list2).ToList();
            }
            else
            {
                output[key] = list1.Intersect(list2).ToList();
            }
        }

        return output;
    }

    /// <summary>
    /// Gets a value from the storage if it exists, otherwise returns the default value
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="storage">The storage object</param>
    /// <param name="key">the key to be used on the storage</param>
    /// <param name="defaultValue">the default value to be returned if it is not defined in the storage</param>
    /// <returns></returns>
    public static T GetStorageValue<T>(this IStorage storage, string key, T defaultValue)
    {
        return storage.Contains(key) ? storage.GetAsync<T>(key).Result : defaultValue;
    }
}
