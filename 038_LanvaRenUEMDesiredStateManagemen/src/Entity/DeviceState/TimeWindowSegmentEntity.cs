/*
 * Wraps a list of TimeWindowStatus entries under the time_windows key; the class is excluded from
 * code coverage.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    [DataContract]
    [ExcludeFromCodeCoverage]
    public sealed class TimeWindowSegmentEntity
    {
        [DataMember( Name = "time_windows" )]
        public List<TimeWindowStatus> TimeWindows { get; set; }
    }
}
