/*
 * Deployment contract exposing a manifest version; the interface is marked to use
 * WindowsIngestDeploymentConverter.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    [JsonConverter(typeof(WindowsIngestDeploymentConverter))]
    public interface IWindowsIngestDeployment
    {
        [JsonProperty("manifest_version")]
        string ManifestVersion { get; }
    }
}
