using System.Diagnostics;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Process;

namespace VELVEREN.Win32.Utilities.Wrapper.Abstract
{
    /// <summary>
    /// Wrapper over System.Diagnostics.Process
    /// </summary>
    public interface IProcessWrapper
    {
        ProcessResult StartProcess(ProcessStartInformation processStartInfo);

        Task<ProcessResult> StartProcessAsync(ProcessStartInformation processStartInfo);

        /// <summary>
        /// Gets a new System.Diagnostics.Process component and associates it with the currently active process.
        /// </summary>
        Process GetCurrentProcess();

        /// <summary>
        /// Gets the System.Diagnostics.Process instances that are running the process
        /// specified by the processName parameter.
        /// </summary>
        Process[] GetProcessesByName(string processName);

        /// <summary>
        /// Gets the process state.
        /// </summary>
        ThreadWaitReason GetProcessState(Process process);

        /// <summary>
        /// Returns a new System.Diagnostics.Process component given the identifier
        /// of a process on the computer.
        /// </summary>
        Process GetProcessById(int processId);

        void Kill(Process process);

        Task KillAsync(Process process, bool entireProcessTree);
    }
}
