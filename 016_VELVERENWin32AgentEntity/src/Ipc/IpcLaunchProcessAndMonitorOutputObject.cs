/*
 * IPC request naming an operation type, an executable path and its argument string.
 */
namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class IpcLaunchProcessAndMonitorOutputObject
    {
        public OperationType OperationType { get; set; }
        public string PathToExe { get; set; }
        public string Arguments { get; set; }
    }
}
