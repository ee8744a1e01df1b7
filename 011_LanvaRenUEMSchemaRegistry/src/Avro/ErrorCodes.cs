/*
 * Error categories carried by SchemaRegistryException; no member has the value zero.
 */
namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    public enum ErrorCodes
    {
        Unknown = 1,
        SchemaParsingError = 2,
        SchemaNotFound = 3,
        SchemaResolutionError = 4
    }
}
