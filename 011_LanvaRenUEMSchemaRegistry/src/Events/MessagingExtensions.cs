/*
 * Turns a message instance into a lazy sequence of header pairs. Type-level headers come first:
 * the lower-cased assembly name plus ".version", then the public schema version pair. They are
 * followed by one "<type alias>.<property alias>" pair for each aliased property with a usable
 * value. Two concurrent caches avoid repeated reflection: one holds header arrays per message type
 * and one holds compiled getters per property. Nothing is read until the result is enumerated.
 */
namespace LanvaRen.UEM.SchemaRegistry.Events
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using LanvaRen.UEM.Messaging;

    internal static class MessagingExtensions
    {
        /// <summary>
        /// This cache is keyed by the generic type argument, not by the instance's runtime type.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ImmutableArray<KeyValuePair<string, object>>>
            TypeHeaders =
                new ConcurrentDictionary<Type, ImmutableArray<KeyValuePair<string, object>>>();

        private static readonly ConcurrentDictionary<PropertyInfo, Func<object, object>> PropertyGetters =
            new ConcurrentDictionary<PropertyInfo, Func<object, object>>();

        internal static IEnumerable<KeyValuePair<string, object>> GetPropertiesWithAliasAsHeaders<TMessage>(
            this TMessage instance,
            params string[] exclude)
            where TMessage : class, IMessageWithHeaders
        {
            return GetPropertiesWithAliasAsHeadersCore(instance, exclude);
        }

        internal static IEnumerable<KeyValuePair<string, object>> GetNonTenantPropertiesWithAliasAsHeaders<TMessage>(
            this TMessage instance,
            params string[] exclude)
            where TMessage : class, INonTenantMessageWithHeaders
        {
            return GetPropertiesWithAliasAsHeadersCore(instance, exclude);
        }

        private static IEnumerable<KeyValuePair<string, object>> GetPropertiesWithAliasAsHeadersCore<TMessage>(
            TMessage instance,
            string[] exclude)
            where TMessage : class
        {
            // The type headers and the prefix use typeof(TMessage), while the property scan uses
            // instance.GetType(). A derived instance therefore adds its own aliased properties
            // under the base type's prefix.
            foreach (var header in TypeHeaders.GetOrAdd(typeof(TMessage), GetTypeBasedHeaders))
            {
                yield return header;
            }

            // exclude is matched against the CLR property name, not the alias held in pair.Key.
            // Properties whose value is null are dropped.
            var propertyHeaders = instance.GetType().GetPropertiesWithAlias().Where(pair => !exclude.Contains(pair.Value.Name)).Select(pair => new
            {
                pair,
                value = GetOrCreateGetter(pair.Value)(instance)
            }).Where(a => a.value != null).Select(a => (pattern: a.pair.Key, value: a.value));

            var prefix = typeof(TMessage).GetAliasValue();

            foreach (var header in propertyHeaders)
            {
                var (pattern, value) = header;

                // Enumerable values are written only when they yield at least one item, so an
                // empty list is skipped and a one-item list is kept.
                if (!(value is IEnumerable v) || v.Cast<object>().Any())
                {
                    // Enum values are written as their name. For example, prefix "alert" with
                    // pattern "severity" gives the key "alert.severity".
                    yield return new KeyValuePair<string, object>($"{prefix}.{pattern}", value is Enum ? value.ToString() : value);
                }
            }
        }

        private static Func<object, object> GetOrCreateGetter(PropertyInfo property)
        {
            // Under concurrent calls, GetOrAdd may compile the same getter more than once, but
            // only one result is kept.
            return PropertyGetters.GetOrAdd(property, prop =>
            {
                var instance = Expression.Parameter(typeof(object), "instance");

                // The compiled lambda casts the object to the declaring type and boxes the
                // property value. Passing an instance of another type throws InvalidCastException.
                return Expression.Lambda<Func<object, object>>(
                        Expression.Convert(
                            Expression.Property(
                                Expression.Convert(instance, prop.DeclaringType),
                                prop),
                            typeof(object)),
                        instance)
                    .Compile();
            });
        }

        private static ImmutableArray<KeyValuePair<string, object>> GetTypeBasedHeaders(Type messageType)
        {
            var messageAssemblyName = messageType.Assembly.GetName();

            return ImmutableArray<KeyValuePair<string, object>>.Empty
                .Add(new KeyValuePair<string, object>($"{messageAssemblyName.Name.ToLowerInvariant()}.version", messageAssemblyName.Version.ToString()))
                .Add(PublicSchemaVersion.AsKeyValuePair());
        }
    }
}
