/*
 * Maps types, properties and lambda property chains to their AliasAttribute values, and maps alias
 * paths back to property types. Reflection results are kept per type in concurrent dictionaries,
 * so each type's attributes are read once. GetAliasValueOrThrow backs both ToAliasPath overloads,
 * and GetPropertiesWithAlias supplies the alias-to-property maps that the path walks step through.
 * Paths are dot-joined, with the entity type's alias as the first segment.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry
{
    public static class AliasExtensions
    {
        /// <summary>
        /// Maps each type to its own alias-to-property dictionary, built by GetPropertiesWithAlias.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, IReadOnlyDictionary<string, PropertyInfo>> TypeToPropertiesCache = new ConcurrentDictionary<Type, IReadOnlyDictionary<string, PropertyInfo>>();
        /// <summary>
        /// A null result is stored too, so a type without the attribute is not reflected again.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, string?> TypeToAliasCache = new ConcurrentDictionary<Type, string?>();
        private static readonly ConcurrentDictionary<Type, string?> TypeToPublicSchemaEntityAliasCache = new ConcurrentDictionary<Type, string?>();

        public static string? GetAliasValue(this MemberInfo element)
        {
            ArgCheck.ThrowIfNull(element, nameof(element));

            // Only Type lookups are cached; properties and other members read the attribute on
            // every call.
            return element is Type type
                ? TypeToAliasCache.GetOrAdd(type, static input => input.GetCustomAttribute<AliasAttribute>()?.Value)
                : element.GetCustomAttribute<AliasAttribute>()?.Value;
        }

        public static Uri? GetSchemaUri(this Type type)
        {
            ArgCheck.ThrowIfNull(type, nameof(type));

            string? schemaUri = type.GetCustomAttribute<AliasAttribute>()?.SchemaUri;
            // A missing or empty SchemaUri yields null; a relative string makes the Uri
            // constructor throw.
            return string.IsNullOrEmpty(schemaUri) ? null : new Uri(schemaUri);
        }

        public static string ToAliasPath<TEntity, TProp>(this Expression<Func<TEntity, TProp>> expression)
        {
            ArgCheck.ThrowIfNull(expression, nameof(expression));

            // The walk runs from the last member back to the parameter, and enumerating a Stack
            // yields the reverse order. For x => x.Device.Name, Name, Device and then the
            // parameter type are pushed, and the result reads EntityAlias.DeviceAlias.NameAlias.
            var pathList = new Stack<MemberInfo>();
            Expression? exp = expression.Body;

            while (exp != null)
            {
                if (exp is MemberExpression member)
                {
                    pathList.Push(member.Member);
                    exp = member.Expression;
                }
                else if (exp is ParameterExpression parameter)
                {
                    pathList.Push(parameter.Type);
                    exp = null;
                }
                else if (exp is UnaryExpression uex)
                {
                    // Unwraps conversions, such as boxing a value property to object, and keeps
                    // walking.
                    exp = uex.Operand;
                }
                else
                {
                    // Any other node ends the walk, including method calls, constants and
                    // indexers.
                    throw new ArgumentException("Should be an expression with property read.");
                }
            }

            return string.Join(".", pathList.Select(static m => m.GetAliasValueOrThrow()));
        }

        internal static string GetAliasValueOrThrow(this MemberInfo element)
        {
            ArgCheck.ThrowIfNull(element, nameof(element));

            return element.GetAliasValue() ?? throw new ArgumentException(string.Format("'{0}' with name '{1}' does not have '{2}'.", element.GetType(), element.Name, nameof(AliasAttribute)));
        }

        /// <summary>
        /// Resolves the public schema entity type for a generated class. If the type implements
        /// exactly one <c>IEntityRef&lt;T&gt;</c> where <c>T</c> is not the type itself, that <c>T</c>
        /// is treated as the public schema type and its alias is returned. Otherwise the type's
        /// own alias is returned.
        /// </summary>
        internal static string GetPublicSchemaEntityAliasValueOrThrow(this Type entityType)
        {
            ArgCheck.ThrowIfNull(entityType, nameof(entityType));

            // A factory that throws stores nothing, so a failing type fails again on every call.
            return TypeToPublicSchemaEntityAliasCache.GetOrAdd(entityType, static type =>
            {
                var refTypes = type.GetInterfaces()
                    .Where(static i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(Events.IEntityRef<>))
                    .Select(static i => i.GetGenericArguments()[0])
                    .Distinct()
                    .Where(t => t != type)
                    .ToArray();

                // For a class implementing IEntityRef<Self> and IEntityRef<Bar>, the self binding
                // is filtered out and Bar's alias is returned.
                var resolvedType = refTypes.Length switch
                {
                    0 => type,
                    1 => refTypes[0],
                    _ => throw new InvalidOperationException($"'{type.FullName}' implements multiple non-self IEntityRef<> bindings; cannot resolve a single public schema entity type.")
                };

                return resolvedType.GetAliasValueOrThrow();
            })!;
        }

        internal static IReadOnlyDictionary<string, PropertyInfo> GetPropertiesWithAlias(this Type type)
        {
            ArgCheck.ThrowIfNull(type, nameof(type));

            // Only properties with an alias are kept; two properties sharing one alias make
            // ToDictionary throw.
            return TypeToPropertiesCache.GetOrAdd(type, static inputType => inputType
                .GetProperties()
                .Select(static p => (Property: p, AliasValue: p.GetAliasValue()))
                .Where(static a => a.AliasValue is not null)
                .ToDictionary(static a => a.AliasValue!, static a => a.Property));
        }

        internal static string ToAliasPath(this Type entityType, string propertyPath)
        {
            ArgCheck.ThrowIfNull(entityType, nameof(entityType));
            ArgCheck.ThrowIfNullOrEmpty(propertyPath, nameof(propertyPath));

            var paths = new List<string> { entityType.GetAliasValueOrThrow() };
            Type type = entityType;

            foreach (string pathSegment in propertyPath.Split('.'))
            {
                // A segment matches either the property name or "Serialized" plus the segment, so
                // "Ip" matches SerializedIp. Single throws on zero or several matches, and the
                // property type becomes the type searched for the next segment.
                var member = type.GetPropertiesWithAlias()
                    .Single(p => p.Value.Name == pathSegment
                            || (p.Value.Name.StartsWith("Serialized") && p.Value.Name.EndsWith(pathSegment) && p.Value.Name.Length == "Serialized".Length + pathSegment.Length));

                paths.Add(member.Key);
                type = member.Value.PropertyType;
            }

            return string.Join(".", paths);
        }

        internal static Type ToPropertyType<TEntity>(this string aliasPath)
        {
            ArgCheck.ThrowIfNullOrEmpty(aliasPath, nameof(aliasPath));

            var type = typeof(TEntity);

            // The first two segments are skipped and the walk starts at TEntity, so for "a.b.c"
            // only "c" is looked up.
            foreach (string pathSegment in aliasPath.Split('.').Skip(2))
            {
                if (type.GetPropertiesWithAlias().TryGetValue(pathSegment, out var prop))
                {
                    type = prop.PropertyType;
                    continue;
                }

                throw new ArgumentException($"Type '{type.FullName}' does not contain a property with '{pathSegment}' alias.");
            }

            // A path of two or fewer segments never moves off TEntity and lands here, as does a
            // chain whose last property type is TEntity itself.
            if (type == typeof(TEntity))
            {
                throw new ArgumentException(string.Format("Type '{0}' does not contain attribute reference '{1}'.", typeof(TEntity).FullName, aliasPath));
            }

            return type;
        }
    }
}
