/*
 * TryGetValue overloads for string-keyed dictionaries that hold either values or value factories,
 * converting the found entry to T through CastTo. A null dictionary or a missing key returns
 * false. An exception from CastTo or from the factory is logged through the trace source and also
 * returns false, with value left at default.
 */
using System;
using System.Collections.Generic;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Common
{
    public static class DictionaryExtensions
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string name, out T value)
        {
            value = default;
            if (dictionary == null)
                return false;
            if (dictionary.TryGetValue(name, out var valueObject))
            {
                try
                {
                    value = valueObject.CastTo<T>();
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// The factory is invoked only when the key exists, and it runs again on every lookup.
        /// </summary>
        public static bool TryGetValue<T>(this IDictionary<string, Func<object>> dictionary, string name, out T value)
        {
            value = default;
            if (dictionary == null)
                return false;
            if (dictionary.TryGetValue(name, out var valueObject))
            {
                try
                {
                    value = valueObject().CastTo<T>();
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);
                    return false;
                }
            }

            return false;
        }
    }
}
