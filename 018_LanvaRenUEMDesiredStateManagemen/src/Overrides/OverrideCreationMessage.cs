/*
 * Message that carries overrides to create, plus a flag to skip an entitlements check.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides
{
    [ExcludeFromCodeCoverage]
    public class OverrideCreationMessage : BaseMessage
    {
        public IReadOnlyCollection<OverrideModel> Overrides { get; set; }
        public bool SkipEntitlementsCheck { get; set; }
    }
}
