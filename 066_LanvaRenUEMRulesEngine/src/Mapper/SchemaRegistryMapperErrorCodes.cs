/*
 * Error codes that JSON serialization writes and reads as member names, starting at one.
 */
namespace LanvaRen.UEM.RulesEngine.Mapper
{
    using System.Text.Json.Serialization;

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum SchemaRegistryMapperErrorCodes
    {
        Unknown     = 1,
        InvalidType = 2,
    }
}
