/*
 * Builds the app-specific result of a scheduled resource task and interprets its managed status.
 * The status is stored as an int and cast back to the DeviceSampling ManagedStatus enum when the
 * two overrides are asked whether installation succeeded or failed.
 */
using ManagedStatus = LanvaRen.UEM.DeviceSampling.Models.ManagedStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;
using LanvaRen.UEM.DesiredStateManagement.Utilities;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution
{
    public class AppScheduleExecutionResult : ResourceScheduleExecutionResult
    {
        public int ManagedStatus { get; set; }

        /// <summary>
        /// Device, user, tenant and schedule id come from ScheduleMetadata, which must be non-null.
        /// Sources and Properties share references with the message. ResourceType is always APPS.
        /// </summary>
        public static AppScheduleExecutionResult CreateFrom( AppTaskSchedulerMessage appTaskSchedulerMessage, int managedStatus )
        {
            return new AppScheduleExecutionResult
            {
                DeviceUuid = appTaskSchedulerMessage.ScheduleMetadata.DeviceUuid,
                UserUuid = appTaskSchedulerMessage.ScheduleMetadata.UserUuid,
                ResourceType = ResourceType.APPS,
                ManagedStatus = managedStatus,
                Sources = appTaskSchedulerMessage.Sources,
                ResourceUuid = appTaskSchedulerMessage.ResourceUuid,
                ScheduleId = appTaskSchedulerMessage.ScheduleMetadata.ScheduleId,
                Properties = appTaskSchedulerMessage.Properties,
                TenantUuid = appTaskSchedulerMessage.ScheduleMetadata.TenantUuid
            };
        }

        public override bool IsResourceInstallationFailed()
        {
            return ManagedStatusHelper.IsInstallationFailed( (ManagedStatus)ManagedStatus );
        }

        public override bool IsResourceInstalled()
        {
            // Only the exact INSTALLED value counts; ManagedStatusHelper decides failure.
            return ManagedStatus == (int)global::LanvaRen.UEM.DeviceSampling.Models.ManagedStatus.INSTALLED;
        }
    }
}
