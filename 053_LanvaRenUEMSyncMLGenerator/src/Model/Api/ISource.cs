/*
 * Source contract exposing a type name; the interface is marked to use SourceConverter.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    [JsonConverter(typeof(SourceConverter))]
    public interface ISource
    {
        [JsonProperty("type")]
        string Type { get; }
    }
}
