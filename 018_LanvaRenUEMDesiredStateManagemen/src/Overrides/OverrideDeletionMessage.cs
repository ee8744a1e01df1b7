/*
 * Message that carries overrides to delete, using the same model as creation.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides
{
    [ExcludeFromCodeCoverage]
    public class OverrideDeletionMessage : BaseMessage
    {
        public IReadOnlyCollection<OverrideModel> Overrides { get; set; }
    }
}
