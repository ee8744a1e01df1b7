/*
 * Writes a Type as its assembly-qualified name and reads such a name back with Type.GetType.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    public class TypeConverter : JsonConverter<System.Type>
    {
        public override System.Type Read(
            ref Utf8JsonReader reader,
            System.Type typeToConvert,
            JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                string typeName = reader.GetString();
                // With throwOnError false, GetType returns null for a name it cannot resolve,
                // which becomes a JsonException. A name without an assembly resolves only for
                // types in the calling assembly or the core library.
                return Type.GetType(typeName, false) ??
                    throw new JsonException($"Unknown type: {typeName}");
            }

            throw new JsonException(
                $"Unexpected token type: {reader.TokenType}");
        }

        public override void Write(
            Utf8JsonWriter writer,
            System.Type value,
            JsonSerializerOptions options)
        {
            // The assembly-qualified name includes the assembly's version and culture, so Read
            // resolves the type against that exact assembly identity.
            if (value!=null)
                writer.WriteStringValue(value.AssemblyQualifiedName);
            else
                throw new InvalidOperationException("Expected value to be of type System.Type");
        }
    }
}
