/*
 * Reads a JSON array of interdependent samples in two passes per element. Each element is first
 * bound to InterdependentSample with default JsonSerializer settings. Its Entries are then
 * rebuilt: each entry's sample type is looked up in
 * InterrogatorCollection.InterdependentSamplesMap, and the entry is deserialized as the mapped
 * concrete type with the caller's options. Writing hands the whole list back to JsonSerializer
 * with the same options.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public class SystemTextJsonInterdependentSampleConverter : JsonConverter<List<InterdependentSample>>
    {
        public override List<InterdependentSample> Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            using var document = JsonDocument.ParseValue(ref reader);
            var root = document.RootElement;

            var listSamples = new List<InterdependentSample>();

            foreach (JsonElement interdependentSample in root.EnumerateArray())
            {
                // Both "Entries" and "entries" are accepted; if neither exists, entries stays a
                // default JsonElement and EnumerateArray below throws InvalidOperationException.
                if (!interdependentSample.TryGetProperty("Entries", out var entries))
                {
                    interdependentSample.TryGetProperty("entries", out entries);
                }

                var interdependent = JsonSerializer.Deserialize<InterdependentSample>(interdependentSample);
                // Discards the entries from the default pass so only the typed entries added below
                // remain.
                interdependent.Entries.Clear();

                foreach (JsonElement sampleEntry in entries.EnumerateArray())
                {
                    // Accepts either "SampleType" or "sample_type" as the key for the type number.
                    if (!sampleEntry.TryGetProperty("SampleType", out var sampleTypeProperty))
                    {
                        sampleEntry.TryGetProperty("sample_type", out sampleTypeProperty);
                    }

                    //sampleTypeProperty.GetUInt64() does not throw JsonException but InvalidOperationException
                    var sampleType = (SampleTypes)sampleTypeProperty.GetUInt64();

                    // Entries whose type has no mapping are dropped without error; mapping.Item2
                    // is the concrete type the entry is read into.
                    if (InterrogatorCollection.InterdependentSamplesMap.TryGetValue(sampleType, out var mapping))
                    {
                        var sample = (InterrogatorTypedSample)JsonSerializer.Deserialize(sampleEntry, mapping.Item2, options);
                        interdependent.Add(sample);
                    }
                }

                listSamples.Add(interdependent);
            }

            return listSamples;
        }

        public override void Write(Utf8JsonWriter writer, List<InterdependentSample> value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, options);
        }
    }
}
