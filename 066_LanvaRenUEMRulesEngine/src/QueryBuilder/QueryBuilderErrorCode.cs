/*
 * Query building error codes, serialized to JSON as member names; their implicit numeric values
 * follow declaration order from zero, so reordering changes them.
 */
namespace LanvaRen.UEM.RulesEngine.QueryBuilder
{
    using System.Text.Json.Serialization;

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum QueryBuilderErrorCode
    {
        ATTRIBUTE_NOT_FOUND_IN_SCHEMA_REGISTRY,
        VALUE_TYPE_NOT_FOUND_IN_SCHEMA_REGISTRY,
        INVALID_OPERATOR,
        OPERATOR_CANNOT_BE_USED,
        QUERY_ENDS_WITH_LOGICAL_OPERATOR
    }
}
