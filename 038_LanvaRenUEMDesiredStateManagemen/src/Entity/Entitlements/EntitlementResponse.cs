/*
 * Holds entitlement resources grouped by resource type, plus a token, an evaluation timestamp and
 * the supported types. The entitlement map and token can be set only through the constructor; the
 * timestamp and supported types remain writable.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

public class EntitlementResponse
{
    public IDictionary<ResourceType, IList<EntitlementResource>> Entitlements { get; private set; }

    public string Token { get; private set; }

    public string EvaluationTimestamp { get; set; }
    public List<ResourceType> SupportedTypes { get; set; }

    public EntitlementResponse(IDictionary<ResourceType, IList<EntitlementResource>> entitlements, string token,
        string evaluationTimestamp, List<ResourceType> supportedTypes)
    {
        Entitlements = entitlements;
        Token = token;
        EvaluationTimestamp = evaluationTimestamp;
        SupportedTypes = supportedTypes;
    }
}
