/*
 * Carries a string array of custom object details across IPC.
 */
namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class IpcCustomObject
    {
        public string[] CustomObjectDetails { get; set; }
    }
}
