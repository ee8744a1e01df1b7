/*
 * Base JSON converter that loads each object into a JObject and lets subclasses choose the
 * concrete type. CanWrite is false, so writing falls back to default serialization.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvviNo.Hub.DeviceManagementResources
{
    internal abstract class JsonCreationConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jobject);

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            // Create gets only the loaded object, and existingValue is ignored.
            return Create(objectType, jObject);
        }
    }
}
