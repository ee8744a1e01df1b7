/*
 * Validates a value against an Avro union. A null value passes at once when the first branch is
 * null. Otherwise the schema's optional "default" property is checked against the first branch,
 * and the value is tried against every branch, each through a validator from ValidatorFactory.
 */
using System.Collections.Generic;
using System.Linq;
using Avro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    internal sealed class UnionValidator : IAvroTypeValidator
    {
        private const string DefaultValuePropertyName = "default";

        internal UnionValidator(UnionSchema schema)
        {
            ArgCheck.ThrowIfNull(schema, nameof(schema));

            Schema = schema;
            // Type is whatever AvroToJsonTypeMap holds for the schema name; for "union" that is
            // Undefined.
            Type = TypeMaps.AvroToJsonTypeMap[Schema.Name];

            UnionSchemas = schema.Schemas;

            var defaultValueString = schema.GetProperty(DefaultValuePropertyName);
            // The property's raw text becomes a JSON string token, so a numeric default such as 5
            // is validated as the string "5".
            DefaultValueToken = !string.IsNullOrWhiteSpace(defaultValueString)
                                    ? JToken.FromObject(defaultValueString)
                                    : JValue.CreateNull();
        }

        public JTokenType Type { get; }

        public Schema Schema { get; }

        private IList<Schema> UnionSchemas { get; }

        private JToken DefaultValueToken { get; }

        public bool IsValid(JToken? jToken)
        {
            // Indexing throws on a union with no branches; the ! only silences the nullable
            // warning.
            var defaultSchema = UnionSchemas[0]!;

            // With ["null","string"], a missing value returns true here. With ["string","null"],
            // the value goes on to the branch checks, where the null branch accepts it.
            if (defaultSchema.Tag == Schema.Type.Null && (jToken is null || jToken.Type == JTokenType.Null))
            {
                return true;
            }

            // A default, when present, must also validate against the first branch, and the value
            // itself is tried against every branch.
            return (DefaultValueToken.Type == JTokenType.Null || ValidatorFactory.CreateValidator(defaultSchema).IsValid(DefaultValueToken))
                   && UnionSchemas.Any(schema => ValidatorFactory.CreateValidator(schema).IsValid(jToken));
        }
    }
}
