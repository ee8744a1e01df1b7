#pragma warning disable
using System;
using System.Collections.Concurrent;
using System.Net;
using System.CodeDom.Compiler;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// A utility class with helper methods for resolving strong-typed default values.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public static class DefaultValue
    {
        private static readonly ConcurrentDictionary<Type, object> CachedDefaultValues = new ConcurrentDictionary<Type, object>();

        static DefaultValue()
        {
            // Well-known Avro complex default values
            Override(Array.Empty<byte>());
            Override(string.Empty);

            // Well-known primitive logical types
            Override(Guid.Empty);
            Override(DateTimeOffset.MinValue);
            Override(IPAddress.None);
        }

        /// <summary>
        /// Gets the strong-typed default value for a given .NET type.
        /// </summary> <para />
        /// <remarks>
        /// This method caches the default value based on 'Activator.CreateInstance' by default.<para />
        /// To register an override default value for a given type, use either the generic or non-generic type of
        /// <see cref="Override{T}(T)"/>. method.
        /// </remarks>
        /// <param name="type">The underlying .NET for which the default value will be resolved.</param>
        /// <returns>An instance of the default .NET type for a given type</returns>
        /// <exception cref="ArgumentNullException"><paramref name="type" /> was <see langword="null" /></exception>
        public static object For(Type type)
        {
            if (CachedDefaultValues.TryGetValue(type, out var value) && value != null)
                return value;

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                return null;
            
            if (type.IsEnum || type.IsPrimitive)
                value = CachedDefaultValues.GetOrAdd(type, Activator.CreateInstance);
            else if (type.GetConstructor(Type.EmptyTypes) != null)
                value = Activator.CreateInstance(type);
            
            if (value is not null)
                return value;
            
            throw new NotSupportedException($"Default value for type '{type.FullName}' is not supported.");
        }

        /// <summary>
        /// Gets the strong-typed default value for a given .NET type.
        /// </summary> <para />
        /// <remarks>
        /// This method caches the default value based on 'Activator.CreateInstance' by default.<para />
        /// To register an override default value for a given type, use either the generic or non-generic type of
        /// <see cref="Override{T}(T)"/>. method.
        /// </remarks>
        /// <typeparam name="T">The underlying .NET type for which the default value will be resolved.</typeparam>
        /// <returns>An instance of the default .NET type for a given type</returns>
        public static T For<T>()
        {
            return (T)For(typeof(T));
        }

        /// <summary>
        /// Overrides the default value for a given .NET type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="value">The default value for the specified underlying .NET type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="type"/> was <see langword="null" /></exception>
        public static void Override(Type type, object value)
        {
            CachedDefaultValues.AddOrUpdate(type, value, (_, __) => value);
        }

        /// <summary>
        /// Overrides the default value for a given .NET type.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="value">The default value for the specified underlying .NET type.</param>
        public static void Override<T>(T value)
        {
            Override(typeof(T), value);
        }
    }
}
