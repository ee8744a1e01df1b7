using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using LanvaRen.UEM.SchemaRegistry;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// Provides extension to <see cref="Type"/>.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// This is the open generic method. CanParse closes it over each target type through
        /// reflection.
        /// </summary>
        private static readonly MethodInfo CreateCanParseMethodDefinition = typeof(TypeExtensions).GetMethod(
            nameof(TypeExtensions.CreateCanParse),
            BindingFlags.NonPublic | BindingFlags.Static
        );

        /// <summary>
        /// The match is anchored only at the start, so deeper namespaces such as
        /// ".V16_2.AssetMetadata" still match and only the version segment is captured.
        /// </summary>
        private static readonly Regex VersionedNamespaceRegex = new Regex(
            "^LanvaRen\\.UEM\\.SchemaRegistry\\.V(?<version>[\\d_]+)",
            RegexOptions.Compiled,
            TimeSpan.FromMilliseconds(250)
        );

        /// <summary>
        /// Each type gets its delegate built once, and later calls reuse it from the cache. Under a
        /// race, GetOrAdd may run the factory twice, but only one result is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Func<string, bool>> CanParseFuncCache = new ConcurrentDictionary<Type, Func<string, bool>>();

        /// <summary>
        /// Gets the schema version of a type based on its namespace convention, e.g. <c>LanvaRen.UEM.SchemaRegistry.V16_2.AssetMetadata.AdoptionSummary</c> yields the schema version <c>16.2</c>.
        /// </summary>
        /// <param name="type">The type whose schema version is wanted.</param>
        /// <returns>The schema version which yields from version from the namespace value, e.g. namespace <c>LanvaRen.UEM.SchemaRegistry.V16_2.AssetMetadata</c> for a <c>type</c> yields the schema version <c>16.2</c>. If <paramref name="type"/> was nested by its owning parent type, then its owning parent type schema version will be returned. In case the schema version could not be determined, <c>null</c> is returned.</returns>
        public static Version GetSchemaVersion(this Type type)
        {
            if (type == null || string.IsNullOrEmpty(type.Namespace))
            {
                return null;
            }

            var nameSpaceMatch = VersionedNamespaceRegex.Match(type.Namespace);
            if (!nameSpaceMatch.Success)
            {
                return null;
            }

            // A segment without an underscore gets "_0" appended, because Version.Parse needs at
            // least two parts. For example "V16" becomes "16.0" and "V16_2" becomes "16.2". A
            // segment such as "16__2" would make Version.Parse throw.
            var versionSegment = nameSpaceMatch.Groups["version"].Value.Contains("_") ? nameSpaceMatch.Groups["version"].Value : nameSpaceMatch.Groups["version"].Value + "_0";

            return Version.Parse(versionSegment.Replace('_', '.'));
        }

        internal static bool CanParse(this Type targetType, string value)
        {
            // The generic method is invoked with no arguments. It returns the cached parse test
            // for the type.
            var canParseFunc = CanParseFuncCache.GetOrAdd(targetType, type => (Func<string, bool>)CreateCanParseMethodDefinition.MakeGenericMethod(type).Invoke(null, null));

            return canParseFunc(value);
        }

        private static Func<string, bool> CreateCanParse<T>()
        {
            // Only a public static TryParse(string, out T) is found. Types without one always
            // report that they cannot parse.
            var tryParseMethodInfo = typeof(T).GetMethod("TryParse", new[] { typeof(string), typeof(T).MakeByRefType() });

            if (tryParseMethodInfo == null)
            {
                return _ => false;
            }

            // An open static delegate avoids reflection costs on every call after the first.
            var tryParse = (TryParseFunc<T>)tryParseMethodInfo.CreateDelegate(typeof(TryParseFunc<T>));

            return value => tryParse(value, out _);
        }

        internal static bool IsNotGenericListType(this Type type)
        {
            // Returns true for non-generic types and for any generic type other than IList<> or
            // IImmutableList<>. Concrete types such as List<T> also count as "not" list types.
            return !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(IList<>) && type.GetGenericTypeDefinition() != typeof(IImmutableList<>);
        }

        internal static bool IsNotGenericDictionaryType(this Type type)
        {
            // Returns true for any type that is not generic or whose definition is not exactly
            // IDictionary<,> or IImmutableDictionary<,>.
            return !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(IDictionary<,>) && type.GetGenericTypeDefinition() != typeof(IImmutableDictionary<,>);
        }

        private delegate bool TryParseFunc<T>(string value, out T result);
    }
}
