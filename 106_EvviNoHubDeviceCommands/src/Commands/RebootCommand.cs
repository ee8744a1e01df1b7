/*
 * Reboot command payload; its defaults of an empty reason, a 300000 ms timeout and a forced reboot
 * hold unless the payload sets those fields.
 */
namespace EvviNo.Hub.DeviceCommands.Commands
{
    public class RebootCommand : Command
    {
        public string Reason { get; set; } = string.Empty;
        public int RebootTimeoutInMs { get; set; } = 300000; //5 Minutes
        public bool IsForceReboot { get; set; } = true;
    }
}
