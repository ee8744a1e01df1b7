/*
 * Logical joiner between conditions, read from and written to JSON as names.
 */
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.RulesEngine.Enums
{
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
    public enum LogicOperator
    {
        AND,
        OR,
        NONE
    }
}
