/*
 * Deserializes any BaseExtendedProperties value as WindowsExtendedProperties, whatever the
 * requested type or the JSON content. Its resolver removes contract converters from concrete
 * subclasses, so the inner deserialization maps members directly instead of re-entering this
 * converter. Writing throws and is disabled through the base class.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters
{
    internal class ExtendedPropertiesConverter : JsonCreationConverter<BaseExtendedProperties>
    {
        private static readonly JsonSerializerSettings SpecifiedSubclassConversion = new JsonSerializerSettings()
        {
            ContractResolver = new ExtendedPropertiesClassResolver()
        };

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        protected override BaseExtendedProperties Create(Type objectType, JObject jobject)
        {
            // By default, send WindowsExtendedProperties.
            return JsonConvert.DeserializeObject<WindowsExtendedProperties>(jobject.ToString(), SpecifiedSubclassConversion);
        }

        private class ExtendedPropertiesClassResolver : DefaultContractResolver
        {
            protected override JsonConverter ResolveContractConverter(Type objectType)
            {
                // Abstract base types keep the default lookup; only concrete subclasses lose their
                // converter.
                if (typeof(BaseExtendedProperties).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                {
                    // Uses default object serialization for subclasses.
                    return null;
                }

                return base.ResolveContractConverter(objectType);
            }
        }
    }
}
