using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Microsoft.Extensions.ObjectPool;

using LanvaRen.UEM.SchemaRegistry;

namespace LanvaRen.UEM.SchemaRegistry
{
    internal static class SchemaRegistryShared
    {
        internal const string EqualStringFormat = " {0} = {1}";

        /// <summary>
        /// Built once, at first use, from public types in this assembly that have an alias. Two
        /// types with the same alias make ToDictionary throw, which fails the static initializer.
        /// </summary>
        internal static readonly IReadOnlyDictionary<string, (System.Type Type, string SchemaUri)> SchemaNameToTypeMap = typeof(SchemaRegistryShared).Assembly.GetExportedTypes().Select(t => new
        {
            Type = t,
            Alias = t.GetCustomAttribute<AliasAttribute>()
        }).Where(a => a.Alias?.Value != null).ToDictionary(a => a.Alias.Value, a => (a.Type, a.Alias.SchemaUri));

        /// <summary>
        /// The pooled builders are shared across all callers, so a builder must be returned once
        /// and must not be used after it is returned.
        /// </summary>
        internal static readonly ObjectPool<StringBuilder> StringBuilderPool = new DefaultObjectPoolProvider().CreateStringBuilderPool();
    }

    /// <summary>
    /// Strong typed list where key value pair values are <see cref="string"/> serializable.
    /// </summary>
    /// <typeparam name="TKey">The type of keys.</typeparam>
    /// <typeparam name="TValue">The type of values.</typeparam>
    public sealed class SerializableList<TKey, TValue> : List<KeyValuePair<TKey, TValue>>
    {
        /// <summary>
        /// Initializes with the default capacity and no items.
        /// </summary>
        public SerializableList()
        {
        }

        /// <summary>
        /// Initializes with pre-loaded items.
        /// </summary>
        /// <param name="collection">The items to be preloaded.</param>
        public SerializableList(IReadOnlyList<KeyValuePair<TKey, TValue>> collection)
            : base(collection)
        {
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // The builder is returned in the finally block even if formatting throws.
            var stringBuilder = SchemaRegistryShared.StringBuilderPool.Get();
            try
            {
                stringBuilder.Append('{');

                for (int i = 0; i < this.Count; i++)
                {
                    // Each pair is formatted as " key = value". For two items the result is "{ a =
                    // 1, b = 2 }"; an empty list gives "{ }".
                    stringBuilder.AppendFormat(SchemaRegistryShared.EqualStringFormat, this[i].Key, this[i].Value);

                    // The comma goes after every item except the last, so there is no trailing
                    // separator.
                    if (i != this.Count - 1)
                    {
                        stringBuilder.Append(',');
                    }
                }

                return stringBuilder.Append(" }").ToString();
            }
            finally
            {
                SchemaRegistryShared.StringBuilderPool.Return(stringBuilder);
            }
        }
    }
}
