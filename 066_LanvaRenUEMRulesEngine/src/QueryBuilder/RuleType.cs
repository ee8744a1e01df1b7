/*
 * Rule node kinds, serialized as names; NONE is the zero default.
 */
namespace LanvaRen.UEM.RulesEngine.QueryBuilder
{
    using System.Text.Json.Serialization;

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum RuleType
    {
        NONE,
        RULE,
        RULE_GROUP
    }
}
