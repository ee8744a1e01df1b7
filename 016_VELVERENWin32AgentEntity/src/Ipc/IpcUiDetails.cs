/*
 * IPC launch request for a command or executable.
 */
namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class IpcUiDetails
    {
        public IpcUiDetails()
        {
            // Explicit false matches the bool default; WaitForExit and IsProcessVisible are left
            // false too.
            this.RunAsAdmin = false;
        }

        public string CommandString { get; set; }
        public string PathToExe { get; set; }
        public bool RunAsAdmin { get; set; }
        public bool WaitForExit { get; set; }
        public bool IsProcessVisible { get; set; }
    }
}
