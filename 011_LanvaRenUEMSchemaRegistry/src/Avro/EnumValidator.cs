/*
 * Validates a JSON token against an Avro enum schema by checking that it is a non-null JValue
 * whose string form equals one of the schema's symbols.
 */
namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    using System.Collections.Generic;
    using System.Linq;
    using global::Avro;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Represents an Avro enum field validator.
    /// </summary>
    internal sealed class EnumValidator : IAvroTypeValidator
    {
        internal EnumValidator(EnumSchema schema)
        {
            ArgCheck.ThrowIfNull(schema, nameof(schema));

            this.Schema = schema;
            // Unlike the array validator, no concrete token type is declared here, so Type reports
            // Undefined.
            this.Type = JTokenType.Undefined;
            this.Symbols = schema.Symbols;
        }

        public JTokenType Type { get; }

        public Schema Schema { get; }

        private IList<string> Symbols { get; }

        public bool IsValid(JToken jToken)
        {
            ArgCheck.ThrowIfNull(jToken, nameof(jToken));

            // string.Equals is an ordinal, case-sensitive match, so with symbols ["RED","GREEN"]
            // the value "red" fails, and a JSON null fails on the o.Value check.
            return jToken is JValue o && o.Value != null && this.Symbols.Any(symbol => symbol.Equals(jToken.Value<string>()));
        }
    }
}
