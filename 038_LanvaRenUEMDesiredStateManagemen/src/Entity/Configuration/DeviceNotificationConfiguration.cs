/*
 * Holds one integer setting, NotificationBatchSize, which stays zero unless configured.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity.Configuration
{
    public class DeviceNotificationConfiguration
    {
        public int NotificationBatchSize { get; set; }
    }
}
