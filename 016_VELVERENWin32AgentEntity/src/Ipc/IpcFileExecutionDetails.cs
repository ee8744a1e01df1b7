/*
 * IPC request to run a file with arguments, a file type and a timeout.
 */
namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class IpcFileExecutionDetails
    {
        public string FilePath { get; set; }

        public string[] Arugments { get; set; }

        public FileType FileType { get; set; }

        public int TimeOut { get; set; }
    }
}
