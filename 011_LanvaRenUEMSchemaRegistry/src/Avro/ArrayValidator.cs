/*
 * Validates a JSON token against an Avro array schema. A JArray passes only when each of its
 * elements passes the validator that ValidatorFactory.CreateValidator returns for the schema's
 * item schema, and a JSON null also passes.
 */
namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    using System.Linq;
    using global::Avro;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Represents an Avro array field validator.
    /// </summary>
    internal sealed class ArrayValidator : IAvroTypeValidator
    {
        internal ArrayValidator(ArraySchema schema)
        {
            ArgCheck.ThrowIfNull(schema, nameof(schema));

            this.Schema = schema;
            this.Type = JTokenType.Array;
            this.ItemSchema = schema.ItemSchema;
        }

        public JTokenType Type { get; }

        public Schema Schema { get; }

        private Schema ItemSchema { get; }

        public bool IsValid(JToken jToken)
        {
            ArgCheck.ThrowIfNull(jToken, nameof(jToken));

            if (jToken is JArray o)
            {
                // The item validator is built again on every IsValid call and is not cached on the
                // instance.
                var itemValidator = ValidatorFactory.CreateValidator(this.ItemSchema);

                // All returns true for an empty sequence, so [] is valid for any item schema.
                return o.All(item => itemValidator.IsValid(item));
            }

            // Any other token fails, so a string such as "x" returns false.
            return jToken.Type == JTokenType.Null;
        }
    }
}
