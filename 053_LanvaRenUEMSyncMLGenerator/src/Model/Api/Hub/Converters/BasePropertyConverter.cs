/*
 * Reads a JSON object and creates the concrete Property subclass named by its "type" field:
 * directory, registry, MSI or free-disk-space query. The chosen subclass is deserialized from the
 * object's text with settings whose resolver gives concrete Property types no contract converter.
 * Deserialization therefore uses plain member mapping instead of coming back into this converter.
 * Writing is not supported.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters
{
    internal class BasePropertyConverter : JsonCreationConverter<Property>
    {
        private static readonly JsonSerializerSettings SpecifiedSubclassConversion = new JsonSerializerSettings()
        {
            ContractResolver = new PropertyResolver()
        };

        /// <summary>
        /// The base class reports CanWrite as false, so Json.NET does not call this during
        /// serialization.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        protected override Property Create(Type objectType, JObject jobject)
        {
            // Type names match case-sensitively, and an unknown or non-string value returns null.
            // A missing "type" key makes the cast yield null and the Value access throw, and an
            // object or array value fails the cast.
            switch (((JValue)jobject["type"]).Value as string)
            {
                case "DirectoryQuery":
                    return JsonConvert.DeserializeObject<WindowsDataContingenciesDirectoryQuery>(jobject.ToString(), SpecifiedSubclassConversion);
                case "RegistryQuery":
                    return JsonConvert.DeserializeObject<WindowsDataContingenciesRegistryQuery>(jobject.ToString(), SpecifiedSubclassConversion);
                case "MSIQuery":
                    return JsonConvert.DeserializeObject<WindowsDataContingenciesMSIQuery>(jobject.ToString(), SpecifiedSubclassConversion);
                case "GetDiskFreeSpaceEx":
                    return JsonConvert.DeserializeObject<WindowsDataContingenciesGetDiskFreeSpaceEx>(jobject.ToString(), SpecifiedSubclassConversion);

                default:
                    return null;
            }
        }

        private class PropertyResolver : DefaultContractResolver
        {
            protected override JsonConverter ResolveContractConverter(Type objectType)
            {
                // Abstract types and unrelated types keep the normal converter lookup; only
                // concrete Property types lose their converter.
                if (typeof(Property).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                {
                    // Uses default object serialization for subclasses.
                    return null;
                }

                return base.ResolveContractConverter(objectType);
            }
        }
    }
}
