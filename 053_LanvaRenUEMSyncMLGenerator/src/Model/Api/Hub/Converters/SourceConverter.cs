/*
 * Reads a JSON object and creates the ISource implementation named by its "type" field. The
 * possible sources are peer-to-peer, HTTP, AW, cached AW, cached CDN, branch-cache peer-to-peer
 * and relay server, and both "Http" and "CDN" produce HttpSource. Each is deserialized with
 * settings whose resolver removes contract converters from concrete ISource types, so the inner
 * call uses plain member mapping rather than calling this converter again. Writing is not
 * supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters
{
    internal class SourceConverter : JsonCreationConverter<ISource>
    {
        private static readonly JsonSerializerSettings SpecifiedSubclassConversion = new JsonSerializerSettings()
        {
            ContractResolver = new SourceClassResolver()
        };

        /// <summary>
        /// Not reached through Json.NET during serialization, because the base class reports
        /// CanWrite as false.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        protected override ISource Create(Type objectType, JObject jobject)
        {
            // Names match case-sensitively, and unknown or non-string values return null. A
            // missing "type" key throws on the Value access, and an object or array value fails
            // the cast.
            switch (((JValue)jobject["type"]).Value as string)
            {
                case "P2P":
                    return JsonConvert.DeserializeObject<P2PSource>(jobject.ToString(), SpecifiedSubclassConversion);
                case "Http":
                    return JsonConvert.DeserializeObject<HttpSource>(jobject.ToString(), SpecifiedSubclassConversion);
                case "AW":
                    return JsonConvert.DeserializeObject<AWSource>(jobject.ToString(), SpecifiedSubclassConversion);
                case "CDN":
                    // THE HUB MODEL BUILD URL IS SAME AS THE HTTP SOURCE. 
                    return JsonConvert.DeserializeObject<HttpSource>(jobject.ToString(), SpecifiedSubclassConversion);
                case "CACHED_AW":
                    return JsonConvert.DeserializeObject<AwCachedSource>(jobject.ToString(), SpecifiedSubclassConversion);
                case "CACHED_CDN":
                    return JsonConvert.DeserializeObject<CdnCachedSource>(jobject.ToString(), SpecifiedSubclassConversion);
                case "P2P_BC":
                    return JsonConvert.DeserializeObject<P2PBranchCacheSource>(jobject.ToString(), SpecifiedSubclassConversion);
                case "RS":
                    return JsonConvert.DeserializeObject<RelayServerSource>(jobject.ToString(), SpecifiedSubclassConversion);


                default:
                    return null;
            }
        }

        private class SourceClassResolver : DefaultContractResolver
        {
            protected override JsonConverter ResolveContractConverter(Type objectType)
            {
                // ISource is an interface and therefore counts as abstract, so only concrete
                // implementations lose their converter.
                if (typeof(ISource).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                {
                    // Uses default object serialization for subclasses.
                    return null;
                }

                return base.ResolveContractConverter(objectType);
            }
        }
    }
}
