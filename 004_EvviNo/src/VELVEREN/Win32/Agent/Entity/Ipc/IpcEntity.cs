/*
 * Carries an IPC request type, payload object and run-as-admin flag.
 */
namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class IpcEntity
    {
        public IpcTypes IpcTypes { get; set; }

        public object RequestObject { get; set; }

        public bool RunAsAdmin { get; set; }
    }
}
