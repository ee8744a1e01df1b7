/*
 * Defines the message a task scheduler receives for one resource: schedule context, resource UUID
 * and type, sources and a string property bag. ScheduleMetadata groups the correlation, device,
 * user, tenant and schedule identifiers that travel with it. Both constructors only copy their
 * arguments, with no null checks. ResourceUuid and ResourceType are get-only and fixed at
 * construction, while the other properties can be replaced later.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Scheduler;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler
{
    public class ResourceTaskSchedulerMessage : ITaskSchedulerMessage
    {
        public ResourceTaskSchedulerMessage(ScheduleMetadata scheduleMetadata, Guid resourceUuid,
            ResourceType resourceType, List<Source> sources, IDictionary<string, string> properties)
        {
            ResourceUuid = resourceUuid;
            ResourceType = resourceType;
            ScheduleMetadata = scheduleMetadata;
            // Sources and Properties keep the caller's references, so later changes the caller
            // makes to those collections show through the message.
            Sources = sources;
            Properties = properties;
        }

        public ScheduleMetadata ScheduleMetadata { get; set; }

        public Guid ResourceUuid { get; }

        public ResourceType ResourceType { get; }

        public List<Source> Sources { get; set; }

        public IDictionary<string, string> Properties { get; set; }
    }

    public class ScheduleMetadata
    {
        public ScheduleMetadata(Guid corelationId, Guid deviceUuid, Guid userUuid, string scheduleId, Guid tenantUuid)
        {
            CorrelationId = corelationId;
            DeviceUuid = deviceUuid;
            UserUuid = userUuid;
            ScheduleId = scheduleId;
            TenantUuid = tenantUuid;
        }

        public Guid CorrelationId { get; set; }
        public Guid DeviceUuid { get; set; }
        public Guid UserUuid { get; set; }
        public string ScheduleId { get; set; }
        public Guid TenantUuid { get; set; }
    }
}
