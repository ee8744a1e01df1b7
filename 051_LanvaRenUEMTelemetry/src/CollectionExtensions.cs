/*
 * Adds a dictionary entry only when its key is absent, and reports whether it was added.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.Telemetry
{
	internal static class CollectionExtensions
	{
		internal static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			if (!dictionary.ContainsKey(key))
			{
				dictionary.Add(key, value);
				return true;
			}

			return false;
		}
	}
}
