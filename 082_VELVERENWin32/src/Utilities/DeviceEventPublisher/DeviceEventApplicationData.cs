/*
 * Holds the text fields of one application or targeted-system-update status, which
 * CreateEventLogFromResourceStatus turns into an event log. ResourceType decides which of the two
 * event shapes is built.
 */
namespace VELVEREN.Win32.Utilities.DeviceEventPublisher
{
    public class DeviceEventApplicationData
    {
        public string ApplicationName { get; set; }
        public string ProductCode { get; set; }
        public string DeploymentType { get; set; }
        public string DeploymentState { get; set; }
        public string ReasonCode { get; set; }
        public string Description { get; set; }
        public string Timestamp { get; set; }
        public string ExitCode { get; set; }
        public EventResourceType ResourceType { get; set; }
    }
}
