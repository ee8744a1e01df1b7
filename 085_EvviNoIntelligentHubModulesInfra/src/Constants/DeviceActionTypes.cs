/*
 * Camel-case identifiers for three device action categories: quick, critical and non-critical.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class DeviceActionTypes
{
    public const string QuickAction = "quickAction";
    public const string CriticalAction = "criticalAction";
    public const string NonCriticalAction = "nonCriticalAction";
}
