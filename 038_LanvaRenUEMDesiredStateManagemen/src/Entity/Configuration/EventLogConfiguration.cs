/*
 * Holds one integer threshold setting, which stays zero unless configured.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity.Configuration
{
    public class EventLogConfiguration
    {
        public int ThresholdToPublishBulkActionEvent { get; set; }
    }
}
