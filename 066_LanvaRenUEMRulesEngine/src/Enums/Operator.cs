/*
 * Lists the condition operators, including negated forms, a not-null check and set tests;
 * System.Text.Json converts them to and from member names such as Not_Equals.
 */
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.RulesEngine.Enums
{
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
    public enum Operator
    {
        Equals,
        Not_Equals,
        Contains,
        Not_Contains,
        Not_In,
        In,
        Like,
        Not_Like,
        Any,
        All,
        Not_Null,
        Greater_Than,
        Greater_Than_Or_Equals,
        Less_Than,
        Less_Than_Or_Equals,
        Intersects,
        Not_Intersects
    }
}
