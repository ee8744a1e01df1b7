/*
 * Memoizes, per type, the public constructor that takes one string, so reflection runs once per
 * type; a type without such a constructor caches null.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace LanvaRen.UEM.RulesEngine
{
    internal static class ConstructorCache
    {
        public static ConstructorInfo GetOrAdd (Type type)
        {
            return Cache.GetOrAdd(type, (t) => t.GetConstructor(new Type[] { typeof(string) }));
        }

        static readonly ConcurrentDictionary<Type, ConstructorInfo> Cache = new ConcurrentDictionary<Type, ConstructorInfo>();
    }
}
