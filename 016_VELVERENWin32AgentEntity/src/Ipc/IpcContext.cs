/*
 * Wraps a process context value for IPC messages.
 */
namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class IpcContext
    {
        public ProcessContextEnum Context { get; set; }
    }
}
