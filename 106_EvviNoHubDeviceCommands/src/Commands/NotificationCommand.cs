/*
 * Notification command payload: Message starts empty, while Toast stays null unless the payload
 * sets it.
 */
using VELVEREN.Win32.Agent.Entity.Notification;

namespace EvviNo.Hub.DeviceCommands.Commands
{
    public class NotificationCommand : Command
    {
        public string Message { get; set; } = string.Empty;
        public Toast Toast { get; set; }
    }
}
