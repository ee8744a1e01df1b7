/*
 * Carries one queued device command: device and command ids, command type, payload, name, profile
 * id and a flag for new provisioning profiles.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public class ProcessCommandEntity
    {
        public string DeviceUdid { get; set; }
        public DeviceQueueCommandType CommandType { get; set; }
        public string CommandUdid { get; set; }
        public string CommandPayload { get; set; }
        public string Name { get; set; }
        public string ProfileUdid { get; set; }
        public bool IsNewProvisioningProfile { get; set; }
    }
}
