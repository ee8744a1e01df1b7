/*
 * Writes an instance as a JSON object by reflecting over the declared type T. Each property value
 * goes back through the serializer with the same options, so nested values still use any
 * registered converters.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    /// <summary>
    /// Writes every public non-indexer property of T as one JSON object; reading always throws
    /// NotSupportedException.
    /// </summary>
    public sealed class CustomCollectionConverter<T> : JsonConverter<T>
    {
        public override T Read(
            ref Utf8JsonReader reader,
            System.Type typeToConvert,
            JsonSerializerOptions options)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(
            Utf8JsonWriter writer,
            T value,
            JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            // typeof(T) is used, not value.GetType(), so properties that exist only on a derived
            // runtime type are not written.
            var propertyInfo = typeof(T).GetProperties();

            foreach (var property in propertyInfo)
            {
                // Indexers need arguments to be read, so GetValue would fail on them.
                if (property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                // A naming policy, when set, renames each key; for example, camelCase turns Name
                // into name.
                var propertyName = options.PropertyNamingPolicy?.ConvertName(property.Name) ?? property.Name;
                var propertyValue = property.GetValue(value);

                writer.WritePropertyName(propertyName);

                JsonSerializer.Serialize(writer, propertyValue, options);
            }

            writer.WriteEndObject();
        }
    }
}
