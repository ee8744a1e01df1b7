/*
 * Empty abstract base for extended properties; Newtonsoft hands its JSON to
 * ExtendedPropertiesConverter, because an abstract type cannot be created directly.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    [JsonConverter(typeof(ExtendedPropertiesConverter))]
    public abstract class BaseExtendedProperties
    {
    }
}
