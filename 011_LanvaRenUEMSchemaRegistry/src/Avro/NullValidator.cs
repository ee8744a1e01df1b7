/*
 * Shared validator for the Avro null type that accepts every token. Its Schema is null even though
 * the property is declared non-nullable, so callers must not dereference it.
 */
using Avro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    internal sealed class NullValidator : IAvroTypeValidator
    {
        private NullValidator()
        {
            Type = JTokenType.Null;
            Schema = null!;
        }

        public JTokenType Type { get; }

        public Schema Schema { get; }

        public bool IsValid(JToken jToken) => true;

        public static NullValidator Instance { get; } = new();
    }
}
