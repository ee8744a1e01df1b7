/*
 * Holds an optional last-seen timestamp with offset, null when unknown.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceSampling
{
    public class CoreAttribute
    {
        public DateTimeOffset? LastSeenAt {get; set; }
    }
}
