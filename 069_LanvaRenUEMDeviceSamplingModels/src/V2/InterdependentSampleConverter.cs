using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Newtonsoft.Json counterpart of SystemTextJsonInterdependentSampleConverter for one
    /// InterdependentSample: each entry is read back as the concrete sample type that its numeric
    /// sample type maps to in InterrogatorCollection.InterdependentSamplesMap.
    /// </summary>
    public class InterdependentSampleConverter : JsonConverter<InterdependentSample>
    {
        public override InterdependentSample ReadJson(JsonReader reader, Type objectType, InterdependentSample existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var interdependentSample = JObject.Load(reader);
            var interdependent = new InterdependentSample();
            // Both the PascalCase and the snake_case property names are accepted.
            var entries = interdependentSample["Entries"] ?? interdependentSample["entries"];
            if (entries == null)
            {
                return interdependent;
            }

            foreach (JObject sampleEntry in entries)
            {
                var sampleType = (SampleTypes)(sampleEntry["SampleType"] ?? sampleEntry["sample_type"]).Value<ulong>();

                // Entries whose sample type has no mapping are dropped without an error.
                if (InterrogatorCollection.InterdependentSamplesMap.TryGetValue(sampleType, out var mapping))
                {
                    interdependent.Add((InterrogatorTypedSample)sampleEntry.ToObject(mapping.baseSampleType, serializer));
                }
            }

            return interdependent;
        }

        public override void WriteJson(JsonWriter writer, InterdependentSample value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
