/*
 * Wraps Process lookups, property reads and lifecycle calls behind one interface, so callers can
 * find, start, signal, wait on, kill and close processes through it instead of through Process
 * members directly.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Platforms.Windows
{
    public interface IProcessHelperInternal
    {
        Process[] GetProcessesByName(string name);

        Process GetProcessById(int id);
        
        bool Kill(Process process);
        
        bool HasExited(Process process);
        
        int Id(Process process);
        
        int ExitCode(Process process);
        
        string ProcessName(Process process);
        
        StreamReader StandardOutput(Process process);

        StreamReader StandardError(Process process);
        
        bool CloseMainWindow(Process process);

        /// <summary>
        /// The cancellation token is optional and defaults to one that is never cancelled.
        /// </summary>
        Task WaitForExitAsync(Process process, CancellationToken cancellationToken = default(CancellationToken));

        Process Start(ProcessStartInfo startInfo);

        void Close(Process process);
    }
}
