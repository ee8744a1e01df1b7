/*
 * Defines the constant key string IsLocalOverride so that callers share one spelling.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides
{
    [ExcludeFromCodeCoverage]
    public static class OverrideProperties
    {
        public const string IsLocalOverride = "IsLocalOverride";
    }
}
