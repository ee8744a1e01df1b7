#region

using System;
using System.Collections.Generic;
using System.Linq;
using Avro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static System.Collections.Immutable.ImmutableHashSet;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    public static class FieldEx
    {
        /// <summary>
        /// Returns every branch name for a union field, or the single schema name otherwise;
        /// duplicate union branch names collapse into one entry.
        /// </summary>
        public static IEnumerable<string> GetAvroTypes(this Field field)
        {
            if (field.Schema is UnionSchema schema)
            {
                return schema.Schemas.Select(schema => schema.Name).ToImmutableHashSet();
            }
            else
            {
                return new[] { field.Schema.Name };
            }
        }

        /// <summary>
        /// Returns the "uemLogicalType" property with surrounding quotes removed, or an empty
        /// string when absent.
        /// </summary>
        public static string GetUemLogicalType(this Field field)
        {
            return GetUemLogicalType(field, static (fld, propName) => fld.GetProperty(propName));
        }

        /// <summary>
        /// Validates value against this field's schema, for primitive fields
        /// additionally checks if any UEM Logical Type validation succeeds.
        /// </summary>
        /// <param name="field">Field</param>
        /// <param name="value">Field value</param>
        /// <returns>
        /// All types:
        /// <c>true</c>, if value is valid against its Avro schema.
        ///
        /// Primitive type with UEM Logical Type:
        /// <c>true</c> if value type conforms to its underlying Avro type AND
        /// value format conforms to its UEM Logical Type defined custom validation (i.e. an IP address).
        /// </returns>
        public static bool IsValueAssignable(this Field field, object value)
        {
            // A null value becomes an explicit JSON null token, so a nullable union can still
            // accept it.
            var jToken = value is not null ? JToken.FromObject(value) : JValue.CreateNull();
            var basicTypeValidity = ValidatorFactory.CreateValidator(field.Schema).IsValid(jToken);

            var uemLogicalType = field.GetUemLogicalType();
            if (string.IsNullOrEmpty(uemLogicalType))
            {
                return basicTypeValidity;
            }

            // The logical-type checks work on the token's text, so a JSON string and a bare number
            // with the same text are judged alike.
            var stringifiedJToken = jToken.ToString();
            // An unknown logical-type name, or one with no CLR type in the map, makes the value
            // invalid. Note that this result also requires basicTypeValidity.
            return basicTypeValidity
                   && Enum.TryParse(uemLogicalType, out UemLogicalType logicalType)
                   && TypeMaps.UemLogicalToTypeMap.TryGetValue(logicalType, out var clrtype)
                   && clrtype.CanParse(stringifiedJToken)
                   && logicalType.PassesLogicalTypeValidator(stringifiedJToken);
        }

        /// <summary>
        /// Generic over the property source so fields and schemas share the same quote-trimming
        /// rule.
        /// </summary>
        internal static string GetUemLogicalType<T>(this T instance, Func<T, string, string> getProperty)
        {
            var logicalType = getProperty(instance, "uemLogicalType");
            return string.IsNullOrEmpty(logicalType) ? string.Empty : logicalType.Trim('"');
        }
    }
}
