/*
 * Converts the internal ActionStatus enum into the schema registry's SupportedDeviceActionStatus
 * as an extension method.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class ActionStatusMapper
    {
        /// <summary>
        /// Every mapped value keeps its name except PROCESSED, which becomes SUCCESS. Any other
        /// value, including an undefined cast integer, throws ArgumentException.
        /// </summary>
        public static SupportedDeviceActionStatus ToSupportedDeviceActionStatusStatus(this ActionStatus actionStatus) => actionStatus switch
        {
            ActionStatus.INITIALIZED => SupportedDeviceActionStatus.INITIALIZED,
            ActionStatus.FAILED => SupportedDeviceActionStatus.FAILED,
            ActionStatus.BLOCKED => SupportedDeviceActionStatus.BLOCKED,
            ActionStatus.PROCESSED => SupportedDeviceActionStatus.SUCCESS,
            ActionStatus.IN_PROGRESS => SupportedDeviceActionStatus.IN_PROGRESS,
            ActionStatus.DEVICE_STATE_CONFIRMED => SupportedDeviceActionStatus.DEVICE_STATE_CONFIRMED,
            _ => throw new ArgumentException("Unsupported assignment status: " + actionStatus.ToString()),
        };
    }
}
