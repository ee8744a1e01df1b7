/*
 * Validates a JSON object against an Avro record. Its properties are rebuilt into a
 * case-insensitive map, and each schema field is checked by a validator from ValidatorFactory.
 * Every field must pass. Fields absent from the JSON are checked as JSON null, and JSON properties
 * with no matching field are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avro;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    internal sealed class RecordValidator : IAvroTypeValidator
    {
        internal RecordValidator(RecordSchema schema)
        {
            ArgCheck.ThrowIfNull(schema, nameof(schema));

            Schema = schema;
            Type = JTokenType.Object;
            Fields = schema.Fields;
        }

        public JTokenType Type { get; }

        public Schema Schema { get; }

        private IList<Field> Fields { get; }

        public bool IsValid(JToken jToken)
        {
            ArgCheck.ThrowIfNull(jToken, nameof(jToken));

            // When two properties differ only in case, such as "Name" and "name", the first one's
            // value is kept.
            if (jToken is JObject jObject)
            {
                // Convert the JObject to a case insensitive qualified map of the properties.
                var propertiesByName = jObject.Properties()
                    .GroupBy(static p => p.Name, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(static g => g.Key, static g => g.First().Value, StringComparer.OrdinalIgnoreCase);

                // Ensure that all fields of the expected schema are present in the JSON, and that they are valid.
                return Fields.All(@field =>
                                      {
                                          // A missing field passes only if its schema accepts a
                                          // null token, for example a union whose first branch is
                                          // null.
                                          var valueToken = propertiesByName.TryGetValue(field.Name, out var fieldToken)
                                                               ? fieldToken
                                                               : JValue.CreateNull();
                                          return ValidatorFactory.CreateValidator(field.Schema).IsValid(valueToken);
                                      });
            }

            // Arrays, primitive values and null tokens all fail, because only a JObject can match
            // a record.
            return false;
        }
    }
}
