/*
 * Names the diagnostic context kinds ENTITLEMENT_EVALUATION, ADMIN_ACTION, EVALUATION_CONTEXT and
 * FORCE_FULL_STATE, numbered from 1. They are sent in JSON as those strings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum DiagnosticContextType
    {
        [EnumMember(Value = "ENTITLEMENT_EVALUATION")]
        ENTITLEMENTEVALUATION = 1,

        [EnumMember(Value = "ADMIN_ACTION")]
        ADMINACTION = 2,

        [EnumMember(Value = "EVALUATION_CONTEXT")]
        EVALUATIONCONTEXT = 3,

        [EnumMember(Value = "FORCE_FULL_STATE")]
        FORCEFULLSTATE = 4
    }
}
