/*
 * Wraps System.Text.Json with one shared options object that uses camelCase property names. It
 * reads stream or string content into typed objects and writes objects back to text. Null inputs
 * are rejected before the serializer is reached.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Wrappers
{
    /// <inheritdoc/>
    internal class JsonSerializerWrapper :
        IJsonSerializerWrapper
    {
        private readonly JsonSerializerOptions _serializerOptions;
        public JsonSerializerWrapper()
        {
            _serializerOptions = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };
        }

        /// <inheritdoc/>
        public Task<T> DeserializeAsync<T>(Stream contentStream, CancellationToken cancellationToken)
        {
            if (contentStream == null)
            {
                throw new ArgumentNullException(nameof(contentStream));
            }

            // The null check runs at call time, so a null stream throws at once instead of
            // returning a faulted task.
            return DeserializeInternalAsync();

            async Task<T> DeserializeInternalAsync()
            {
                return await JsonSerializer.DeserializeAsync<T>(contentStream, _serializerOptions, cancellationToken);
            }
        }

        /// <inheritdoc/>
        public T Deserialize<T>(string contentString)
        {
            if (contentString == null)
            {
                throw new ArgumentNullException(nameof(contentString));
            }

            // With camelCase, a JSON "modules" maps to a property named Modules; a
            // JsonPropertyName attribute overrides the policy.
            return JsonSerializer.Deserialize<T>(contentString, _serializerOptions);
        }

        /// <inheritdoc/>
        public string Serialize<T>(T data)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Serialized without _serializerOptions, so property names keep their declared casing
            // unless an attribute sets them.
            return JsonSerializer.Serialize<T>(data);
        }
    }
}
