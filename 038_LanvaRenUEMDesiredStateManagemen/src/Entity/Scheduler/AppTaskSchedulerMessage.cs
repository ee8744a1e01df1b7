/*
 * Specializes the scheduler message for apps. It fixes the resource type to ResourceType.APPS and
 * passes every other argument unchanged to the base constructor.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler
{
    public class AppTaskSchedulerMessage : ResourceTaskSchedulerMessage
    {
        public AppTaskSchedulerMessage(ScheduleMetadata scheduleMetadata, Guid resourceUuid,
            List<Source> sources, IDictionary<string, string> properties)
            : base(scheduleMetadata, resourceUuid, ResourceType.APPS, sources, properties)
        {
        }
    }
}
