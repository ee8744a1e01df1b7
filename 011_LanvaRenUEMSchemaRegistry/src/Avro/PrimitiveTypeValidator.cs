/*
 * Checks a JToken against a primitive Avro schema. The token's JSON type must match the type
 * mapped from the schema name. When the schema carries a recognised uemLogicalType, the text of
 * the value must also parse as the mapped CLR type and pass any extra logical-type check.
 */
#region

using System;
using Avro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    internal sealed class PrimitiveTypeValidator : IAvroTypeValidator
    {
        private readonly UemLogicalType? uemLogicalType;

        internal PrimitiveTypeValidator(PrimitiveSchema schema)
        {
            ArgCheck.ThrowIfNull(schema, nameof(schema));

            Schema = schema;
            // int and long both expect Integer tokens, and float and double both expect Float
            // tokens.
            Type = TypeMaps.AvroToJsonTypeMap[Schema.Name];

            var logicalType = schema.GetUemLogicalType(static (sch, propName) => sch.GetProperty(propName));
            // An unrecognised logical-type name leaves the field null, so only the JSON type is
            // checked.
            if (!string.IsNullOrEmpty(logicalType)
                && Enum.TryParse(logicalType, out UemLogicalType uemLogicalTypeParsed))
            {
                uemLogicalType = uemLogicalTypeParsed;
            }
        }

        public JTokenType Type { get; }

        public Schema Schema { get; }

        public bool IsValid(JToken jToken)
        {
            ArgCheck.ThrowIfNull(jToken, nameof(jToken));

            var result = jToken.Type == Type;
            if (!uemLogicalType.HasValue)
            {
                return result;
            }

            var stringifiedJToken = jToken.ToString();
            return TypeMaps.UemLogicalToTypeMap.TryGetValue(uemLogicalType.Value, out var clrType)
                   && clrType.CanParse(stringifiedJToken)
                   && uemLogicalType.Value.PassesLogicalTypeValidator(stringifiedJToken);
        }
    }
}
