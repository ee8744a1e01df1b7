using System.Reflection;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [Serializable]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public abstract partial class BaseSample:IDeviceAttribute
    {
        /// <summary>
        /// Type GUID of the open List&lt;&gt;, compared against property types when deciding
        /// whether to walk a value as a list.
        /// </summary>
        public static readonly Guid ListTypeGuid = typeof(List<>).GUID;
        protected static readonly byte[] EmptyHash = Array.Empty<byte>();
        protected const int Capacity64 = 64;
        /// <summary>
        /// Per-type cache of public instance properties, shared by all samples and threads.
        /// </summary>
        protected static readonly ConcurrentDictionary<Type, PropertyInfo[]> PropertyCollection = new ConcurrentDictionary<Type, PropertyInfo[]>();
        private readonly HashSet<string> ignoredProperties;

        /// <summary>
        /// Each sample builds its own change-detection text into the supplied builder and returns
        /// the full builder content.
        /// </summary>
        public abstract string GetSampleValueToComputeHash(StringBuilder stringBuilder);

        protected BaseSample() : this(new HashSet<string>())
        {
        }

        /// <summary>
        /// Properties whose names are in this set are skipped when walking an object for hashing.
        /// </summary>
        protected BaseSample(HashSet<string> ignoredProperties)
        {
            this.ignoredProperties = ignoredProperties;
        }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IgnoreNullProperties { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public HashSet<string> IncludeProperties { get; set; }

        public override string ToString()
        {
            return this.ToStringEx();
        }
        public virtual byte[] GetComputedHash(HashAlgorithm hashAlgorithm, StringBuilder stringBuilder)
        {
            return this.GetComputedHash(this, hashAlgorithm, stringBuilder);
        }
        /// <summary>
        /// Anything already in a passed-in builder is included in the hashed bytes, so callers
        /// reusing a builder should clear it first. With a null builder, a new one of capacity 64
        /// is made.
        /// </summary>
        protected byte[] GetComputedHash(object objectToHash, HashAlgorithm hashAlgorithm, StringBuilder stringBuilder)
        {
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder(Capacity64);
            }
            this.DeptHash(objectToHash, stringBuilder);
            // The text is hashed as UTF-8.
            return hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
        }

        private static PropertyInfo[] GetPropertyInfos(object propertyInstance)
        {
            Type type = propertyInstance.GetType();
            PropertyInfo[] properties;
            // A cached empty array is treated as a miss, so types with no public properties are
            // reflected again on every call.
            return !PropertyCollection.TryGetValue(type, out properties) || (properties != null && properties.Length == 0)
                ? PropertyCollection[type] = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                : properties;
        }

        private void CheckAndAppendOrStackProperty(object propertyOwner, StringBuilder stringBuilder, Stack<object> stack, PropertyInfo property)
        {
            if (this.ignoredProperties.Contains(property.Name))
            {
                return;
            }

            // Read with invariant culture.
            var value = property.GetValue(propertyOwner, BindingFlags.Instance | BindingFlags.Public, null, null, System.Globalization.CultureInfo.InvariantCulture);

            // Null values add nothing and are not walked.
            if (value != null)
            {
                this.AppendToStringBuilderOrPushObjectOnStack(stringBuilder, stack, property, value);
            }
        }

        private void AppendToStringBuilderOrPushObjectOnStack(StringBuilder stringBuilder, Stack<object> stack, PropertyInfo property, object propertyValue)
        {
            // Lists and other enumerables except string push each element to be walked later.
            // Strings fall through and are appended whole.
            if (property.PropertyType.IsGenericType && property.PropertyType.GUID == ListTypeGuid
                            || typeof(System.Collections.IEnumerable).IsAssignableFrom(property.PropertyType) && (property.PropertyType != typeof(string)))
            {
                foreach (object obj in (System.Collections.IEnumerable)propertyValue)
                {
                    stack.Push(obj);
                }
            }
            else if (property.PropertyType.IsClass && property.PropertyType != typeof(string))
            {
                stack.Push(propertyValue);
            }
            else
            {
                // Value types and strings are appended through ToString.
                stringBuilder.Append(propertyValue);
            }
        }
    }
}
