/*
 * Passes an app family name and a settings response packet over IPC.
 */
namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class IpcHubCommunicationEntity
    {
        public string AppFamilyName { get; set; }

        public string SettingsResponsePacket { get; set; }
    }
}
