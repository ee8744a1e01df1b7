using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters
{
    /// <summary>
    /// Ref: https://stackoverflow.com/questions/29374602/instantiate-base-class-with-json-net
    /// 
    /// JsonCreationConverter is meant to identify the concrete type of the object to instantiate
    /// based on the json input.
    /// 
    /// Derive from this class and overwrite the Create() method.
    /// </summary>
    internal abstract class JsonCreationConverter<T> : JsonConverter
    {
        /// <summary>
        /// Receives the whole JSON object already loaded, so implementations can inspect fields
        /// such as "type" before choosing a class.
        /// </summary>
        protected abstract T Create(Type objectType, JObject jobject);

        /// <summary>
        /// Returning false makes Newtonsoft use default serialization when writing, so the derived
        /// WriteJson overrides are never reached.
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Matches T and any type derived from it, so a subclass property also routes through
        /// Create.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Throws if the token is not a JSON object, including a null value, so a null member
            // is not handled here.
            var jObject = JObject.Load(reader);

            return Create(objectType, jObject);
        }
    }
}
