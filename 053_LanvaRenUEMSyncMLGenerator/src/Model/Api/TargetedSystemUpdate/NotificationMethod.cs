namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public enum NotificationMethod
    {
        /// <summary>
        /// Zero value, used when no notification method is set.
        /// </summary>
        UNKNOWN,
        /// <summary>
        /// User notified by Native Notifications
        /// </summary>
        UEM,
        /// <summary>
        /// User notified by OmaAppAgent Notifications
        /// </summary>
        CUSTOM
    }
}
