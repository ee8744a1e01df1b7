using System;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class ActionStatusMapper
    {
        public static SupportedDeviceActionStatus ToSupportedDeviceActionStatusStatus(this ActionStatus actionStatus) => actionStatus switch
        {
            ActionStatus.INITIALIZED => SupportedDeviceActionStatus.Received,
            ActionStatus.FAILED => SupportedDeviceActionStatus.Failed,
            ActionStatus.BLOCKED => SupportedDeviceActionStatus.Blocked,
            ActionStatus.PROCESSED => SupportedDeviceActionStatus.StateObserved,
            ActionStatus.IN_PROGRESS => SupportedDeviceActionStatus.AssignmentProgress,
            ActionStatus.DEVICE_STATE_CONFIRMED => SupportedDeviceActionStatus.AssignmentApplied,
            _ => throw new ArgumentException("Unsupported assignment status: " + actionStatus.ToString()),
        };
    }
}
