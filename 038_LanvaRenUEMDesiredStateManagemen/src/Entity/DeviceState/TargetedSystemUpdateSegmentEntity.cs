/*
 * Wraps a list of TargetedSystemUpdate entries under the targeted_system_updates key; the class is
 * excluded from code coverage.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    [DataContract]
    [ExcludeFromCodeCoverage]
    public sealed class TargetedSystemUpdateSegmentEntity
    {
        [DataMember( Name = "targeted_system_updates" )]
        public List<TargetedSystemUpdate> TargetedSystemUpdates { get; set; }
    }
}
