/*
 * Chooses whether evaluation skips missing context or throws; JSON stores the member names.
 */
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.RulesEngine.Enums
{
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
    public enum EvaluationPolicy
    {
        IgnoreMissingContext,
        ThrowErrorOnMissingContext,
    }
}
