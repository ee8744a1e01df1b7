/*
 * Defines a custom attribute entry identified by its application group id and attribute id, and a
 * sample that carries a list of such entries. Equality and hashing on an entry use only those two
 * ids, so entries that differ only in value, persistence flag or source compare equal. The
 * sample's hash text still includes every field of every entry, so a change of value alters that
 * text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public sealed class DeviceCustomAttributeEntity : IEquatable<DeviceCustomAttributeEntity>
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Set by JsonSerializer")]
        public string ApplicationGroupId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Set by JsonSerializer")]
        public string AttributeId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Set by JsonSerializer")]
        public string AttributeValue { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsPersisted { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Set by JsonSerializer")]
        public string Source { get; set; }

        /// <summary>
        /// Delegates to object.Equals, which returns true for the same reference or two nulls,
        /// false when only one side is null, and otherwise calls the overridden Equals.
        /// </summary>
        public static bool operator ==(DeviceCustomAttributeEntity e1, DeviceCustomAttributeEntity e2)
        {
            return Equals(e1, e2);
        }

        public static bool operator !=(DeviceCustomAttributeEntity e1, DeviceCustomAttributeEntity e2)
        {
            return !Equals(e1, e2);
        }

        public bool Equals(DeviceCustomAttributeEntity other)
        {
            // The other != null check goes through the operator above into object.Equals, which
            // returns false for a null argument before calling back here, so there is no
            // recursion.
            return other != null && ApplicationGroupId == other.ApplicationGroupId && AttributeId == other.AttributeId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceCustomAttributeEntity);
        }

        public override int GetHashCode()
        {
            // Mixing in the runtime type's hash agrees with Equals because the class is sealed,
            // and a null id contributes zero.
            return GetType().GetHashCode() ^
                   (ApplicationGroupId?.GetHashCode() ?? 0) ^
                   (AttributeId?.GetHashCode() ?? 0);
        }
    }

    public class DeviceCustomAttributeListSample : InterrogatorTypedSample
    {
        public List<DeviceCustomAttributeEntity> AttributeEntries { get; set; }

        public override SampleTypes SampleType => SampleTypes.DeviceCustomAttribute;

        /// <summary>
        /// Appends the fields in a fixed order with no separators: null strings add nothing and
        /// IsPersisted adds True or False.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            // A null list gives the sample type text alone, the same result as an empty list.
            if (AttributeEntries == null)
                return stringBuilder.ToString();

            foreach (var attributeEntries in AttributeEntries)
            {
                stringBuilder.Append(attributeEntries.ApplicationGroupId);
                stringBuilder.Append(attributeEntries.AttributeId);
                stringBuilder.Append(attributeEntries.AttributeValue);
                stringBuilder.Append(attributeEntries.IsPersisted);
                stringBuilder.Append(attributeEntries.Source);
            }

            return stringBuilder.ToString();
        }
    }
}
