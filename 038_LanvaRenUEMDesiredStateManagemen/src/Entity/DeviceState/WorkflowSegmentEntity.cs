/*
 * Wraps a list of WorkflowStatus entries under the workflows member name; the class is excluded
 * from code coverage.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    [ExcludeFromCodeCoverage]
    public sealed class WorkflowSegmentEntity
    {
        [DataMember( Name = "workflows" )]
        public List<WorkflowStatus> Workflows { get; set; }
    }
}
