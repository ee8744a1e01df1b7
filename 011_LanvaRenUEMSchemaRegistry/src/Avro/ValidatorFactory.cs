/*
 * Builds and caches the IAvroTypeValidator for a schema by switching on its tag. Primitive tags
 * from Boolean to String use a cache keyed by tag, name and any uemLogicalType, so schemas that
 * look equal share one instance. Array, union and record validators are cached per schema object
 * by reference. Null maps to the shared NullValidator, and tags with no case, such as map or
 * fixed, throw InvalidOperationException. Record and union validators ask this factory for nested
 * validators only inside IsValid, not while they are being built.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Avro;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    internal static class ValidatorFactory
    {
        private static readonly
            ConcurrentDictionary<(Schema.Type SchemaType, string CanonicalName), IAvroTypeValidator>
            ValidatorCache = new();

        private static readonly
            ConcurrentDictionary<Schema, IAvroTypeValidator> StructuralValidatorCache
                = new(ReferenceEqualsComparer.Instance);

        public static IAvroTypeValidator CreateValidator(Schema schema)
        {
            ArgCheck.ThrowIfNull(schema, nameof(schema));

            // Looks up by object identity, so two separate but structurally equal schema objects
            // get separate validators.
            IAvroTypeValidator GetStructuralValidatorFromCache(Schema s, Func<Schema, IAvroTypeValidator> createValidator)
            {
                return StructuralValidatorCache.GetOrAdd(s, key => createValidator(key))
                       ?? throw new InvalidOperationException($"Unsupported schema type: {s.GetType()}");
            }

            return schema.Tag switch
            {
                Schema.Type.Null => NullValidator.Instance,
                Schema.Type.Boolean or Schema.Type.Int or Schema.Type.Long or Schema.Type.Float or Schema.Type.Double or Schema.Type.Bytes or Schema.Type.String => GetOrAdd(
                    schema as PrimitiveSchema, static sch => new PrimitiveTypeValidator(sch)),
                Schema.Type.Array => GetStructuralValidatorFromCache(schema, static sch => new ArrayValidator(sch as ArraySchema)),
                Schema.Type.Union => GetStructuralValidatorFromCache(schema, static sch => new UnionValidator(sch as UnionSchema)),
                Schema.Type.Enumeration => GetOrAdd(schema as EnumSchema, static sch => new EnumValidator(sch)),
                Schema.Type.Record => GetStructuralValidatorFromCache(schema, static sch => new RecordValidator(sch as RecordSchema)),
                _ => throw new InvalidOperationException($"Unsupported schema type: {schema.Tag}")
            };
        }

        /// <summary>
        /// Keys the identity-based cache by schema reference, like the local helper in
        /// CreateValidator.
        /// </summary>
        internal static IAvroTypeValidator GetOrAdd(Schema schema, Func<Schema, IAvroTypeValidator> createValidator)
        {
            return StructuralValidatorCache.GetOrAdd(schema, key => createValidator(key))
                   ?? throw new InvalidOperationException($"Unsupported schema type: {schema.GetType()}");
        }

        internal static IAvroTypeValidator GetOrAdd<T>(
            T schema,
            Func<T, IAvroTypeValidator> createValidator) where T : Schema
        {
            // GetUemLogicalType strips the quotes from the property. A string schema whose logical
            // type is UUID therefore gets a key of its name plus "|UUID", which keeps it apart
            // from a plain string schema.
            var key = (schema.Tag, CanonicalName(schema));
            // Under contention ConcurrentDictionary may run the factory more than once, but it
            // stores only one result.
            return ValidatorCache.GetOrAdd(
                       key,
                       _ => createValidator(schema))
                   ?? throw new InvalidOperationException($"Unsupported schema type: {schema.GetType()}");
        }

        internal static string CanonicalName(Schema schema)
        {
            var canonical = schema.Fullname ?? schema.Name;
            var logical = schema.GetUemLogicalType(static (sch, propName) => sch.GetProperty(propName));
            return string.IsNullOrEmpty(logical) ? canonical : canonical + "|" + logical;
        }

        /// <summary>
        /// Comparer for recursive schemas to prevent infinite recursion.
        /// </summary>
        private sealed class ReferenceEqualsComparer : IEqualityComparer<Schema>
        {
            public static readonly ReferenceEqualsComparer Instance = new();

            public bool Equals(Schema x, Schema y) => ReferenceEquals(x, y);

            /// <summary>
            /// RuntimeHelpers.GetHashCode ignores any hash override on Schema, which keeps it
            /// consistent with ReferenceEquals.
            /// </summary>
            public int GetHashCode(Schema obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
