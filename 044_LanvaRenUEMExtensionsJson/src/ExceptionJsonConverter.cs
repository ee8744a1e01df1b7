using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class ExceptionJsonConverter : JsonConverter<Exception>
    {
        /// <summary>
        /// Key for the runtime type name, because Exception has no property named Type to take it
        /// from.
        /// </summary>
        private const string ExceptionType = "Type";
        public override Exception Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotSupportedException("Deserializing exception is not supported.");
        }

        public override void Write(Utf8JsonWriter writer, Exception value, JsonSerializerOptions options)
        {
            SerializeException(writer, value, options);
        }

        private static void SerializeException(
            Utf8JsonWriter writer,
            Exception exception,
            JsonSerializerOptions options)
        {
            // Every exception in the chain becomes one object with the same four keys, and a
            // nested InnerException object is added when one is present.
            writer.WriteStartObject();
            writer.WriteString(nameof(Exception.Message), exception.Message);
            // StackTrace is null for an exception that was never thrown, and WriteString then
            // writes JSON null.
            writer.WriteString(nameof(Exception.StackTrace), exception.StackTrace);
            writer.WriteString(nameof(Exception.Source), exception.Source);
            writer.WriteString(ExceptionType, exception.GetType().FullName);
            var innerException = exception.InnerException;
            if (innerException != null)
            {
                writer.WritePropertyName(nameof(Exception.InnerException));
                // Recursion depth equals the length of the InnerException chain. Only
                // InnerException is followed, so an AggregateException's other inner exceptions
                // are not written.
                SerializeException(writer, innerException, options);
            }
            writer.WriteEndObject();
        }
    }
}
