using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters
{
    /// <summary>
    /// Picks the concrete deployment class from the JSON "manifest_version" field. Writing is not
    /// supported, so this converter only reads.
    /// </summary>
    internal class WindowsIngestDeploymentConverter : JsonCreationConverter<IWindowsIngestDeployment>
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        protected override IWindowsIngestDeployment Create(Type objectType, JObject jobject)
        {
            switch ((jobject["manifest_version"] as JValue)?.Value as string)
            {
                case "1.5":
                    return new WindowsIngestDeploymentV1_5();

                // Unknown versions yield null rather than an exception.
                default:
                    return null;
            }
        }
    }
}
