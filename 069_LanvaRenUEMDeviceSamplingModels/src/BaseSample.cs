/*
 * Computes a content hash for a sample by walking it with reflection. GetComputedHash fills a
 * StringBuilder through DeptHash, then hashes the builder's UTF-8 bytes with the caller's
 * HashAlgorithm. DeptHash keeps an explicit stack: it appends strings and value types as text, and
 * pushes class-typed property values and the items of enumerable properties to walk later. Public
 * instance properties of each type are read once into PropertyCollection, a cache shared by every
 * sample type. Property names in the set given to the constructor are never read or appended.
 */
using System.Reflection;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [Serializable]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public abstract partial class BaseSample:IDeviceAttribute
    {
        /// <summary>
        /// Type GUID of the open List&lt;&gt;. The list checks compare generic type definitions
        /// instead, since Mono gives every generic type the same empty GUID.
        /// </summary>
        public static readonly Guid ListTypeGuid = typeof(List<>).GUID;
        protected static readonly byte[] EmptyHash = Array.Empty<byte>();
        /// <summary>
        /// Starting capacity for a builder that GetComputedHash creates when the caller passes
        /// none; the builder still grows past it.
        /// </summary>
        protected const int Capacity64 = 64;
        /// <summary>
        /// Keyed by the runtime type of each walked object, and shared across threads through
        /// ConcurrentDictionary, so samples can hash concurrently while reusing one cache.
        /// </summary>
        protected static readonly ConcurrentDictionary<Type, PropertyInfo[]> PropertyCollection = new ConcurrentDictionary<Type, PropertyInfo[]>();
        /// <summary>
        /// Compared by exact name against every property at every depth of the walk; it must be
        /// non-null, since Contains is called on it for each property.
        /// </summary>
        private readonly HashSet<string> ignoredProperties;

        /// <summary>
        /// Subclasses append their own fields to the given builder and return its text.
        /// GetComputedHash here does not call it, so it is a separate, hand-ordered form of the
        /// sample's content.
        /// </summary>
        public abstract string GetSampleValueToComputeHash(StringBuilder stringBuilder);

        /// <summary>
        /// Starts with an empty ignored set, so the walk reads every public property.
        /// </summary>
        protected BaseSample() : this(new HashSet<string>())
        {
        }

        protected BaseSample(HashSet<string> ignoredProperties)
        {
            // The set is stored by reference, so changes the caller makes to it later apply to
            // later walks.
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
        /// <summary>
        /// Hashes this instance through the protected overload; subclasses may override it to hash
        /// something else.
        /// </summary>
        public virtual byte[] GetComputedHash(HashAlgorithm hashAlgorithm, StringBuilder stringBuilder)
        {
            return this.GetComputedHash(this, hashAlgorithm, stringBuilder);
        }
        protected byte[] GetComputedHash(object objectToHash, HashAlgorithm hashAlgorithm, StringBuilder stringBuilder)
        {
            // Text already in a passed builder is not cleared, so it becomes a prefix of what is
            // hashed; pass an empty builder to hash the sample alone.
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder(Capacity64);
            }
            this.DeptHash(objectToHash, stringBuilder);
            // With nothing appended, the result is the hash of zero bytes. StringBuilder formats
            // numbers and dates with the current culture, so the same sample can give different
            // text, and a different hash, under another culture.
            return hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
        }

        /// <summary>
        /// Walks the object and everything it holds, depth first, and appends each value-type or
        /// string property to the builder. Properties named in the ignored set are skipped at every
        /// depth. A caller may pass the stack to use; null starts a new one.
        /// </summary>
        protected void DeptHash(object objectToHash, StringBuilder stringBuilder, Stack<object> stack = null)
        {
            stack ??= new Stack<object>();
            stack.Push(objectToHash);
            while (stack.Count > 0)
            {
                // Stack order decides the text. For an object with properties A (int), B (class),
                // C (int) and D (class), A and C are appended at once, then D's contents are
                // walked before B's, giving A C D B.
                object current = stack.Pop();
                // A null list item adds nothing, like a null property.
                if (current == null)
                {
                    continue;
                }

                // Items taken from a list may themselves be values or strings.
                if (current is string || !current.GetType().IsClass)
                {
                    // Here the runtime type is tested, not the declared one, so a boxed int or
                    // enum taken from a list is appended through its ToString.
                    stringBuilder.Append(current);
                    continue;
                }

                foreach (PropertyInfo property in GetPropertyInfos(current))
                {
                    // Indexers have no single value to read.
                    if (property.GetIndexParameters().Length == 0)
                    {
                        this.CheckAndAppendOrStackProperty(current, stringBuilder, stack, property);
                    }
                }
            }
        }

        private static PropertyInfo[] GetPropertyInfos(object propertyInstance)
        {
            Type type = propertyInstance.GetType();
            PropertyInfo[] properties;
            // Reflects and caches when the type is missing, and again when the cached array is
            // empty, so a type with no public properties is reflected on each visit; otherwise the
            // cached array is returned.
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

            // An exception thrown by a getter surfaces wrapped in TargetInvocationException and
            // ends the walk.
            var value = property.GetValue(propertyOwner, BindingFlags.Instance | BindingFlags.Public, null, null, System.Globalization.CultureInfo.InvariantCulture);

            if (value != null)
            {
                // A null value adds nothing, so a null property and an ignored one give the same
                // text.
                this.AppendToStringBuilderOrPushObjectOnStack(stringBuilder, stack, property, value);
            }
        }

        private void AppendToStringBuilderOrPushObjectOnStack(StringBuilder stringBuilder, Stack<object> stack, PropertyInfo property, object propertyValue)
        {
            // The choice uses the declared property type. A property declared as object that holds
            // a List is pushed whole, and the List's own public properties, such as Count, are
            // then walked instead of its items.
            if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
                            || typeof(System.Collections.IEnumerable).IsAssignableFrom(property.PropertyType) && (property.PropertyType != typeof(string)))
            {
                // Items are pushed in order and popped in reverse, so a list [x, y, z] is walked
                // z, y, x. Dictionary entries are KeyValuePair structs and are appended as text.
                foreach (object obj in (System.Collections.IEnumerable)propertyValue)
                {
                    stack.Push(obj);
                }
            }
            else if (property.PropertyType.IsClass && property.PropertyType != typeof(string))
            {
                // Pushed whole and walked after the current object's remaining properties.
                stack.Push(propertyValue);
            }
            else
            {
                // Value types and strings reach here; a nullable such as int? arrives boxed and is
                // appended through its ToString.
                stringBuilder.Append(propertyValue);
            }
        }
    }
}
