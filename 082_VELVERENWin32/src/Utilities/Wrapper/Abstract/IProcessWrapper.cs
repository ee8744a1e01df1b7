using System.Diagnostics;
using VELVEREN.Win32.Agent.Entity.Process;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Wrapper.Abstract
{
    /// <summary>
    /// IProcess wrapper.
    /// </summary>
    public interface IProcessWrapper
    {
        /// <summary>
        /// Start process.
        /// </summary>
        /// <param name="processStartInfo">Process start info.</param>
        /// <returns>Process result.</returns>
        ProcessResult StartProcess(ProcessStartInformation processStartInfo);

        /// <summary>
        /// Start process.
        /// </summary>
        /// <param name="processStartInfo">Process start info.</param>
        /// <returns>Process result.</returns>
        Task<ProcessResult> StartProcessAsync(ProcessStartInformation processStartInfo);

        /// <summary>
        /// Gets current process.
        /// </summary>
        /// <returns>Process.</returns>
        Process GetCurrentProcess();

        /// <summary>
        /// Gets processes by name.
        /// </summary>
        /// <param name="processName">Process name.</param>
        /// <returns>Array of process.</returns>
        Process[] GetProcessesByName(string processName);

        /// <summary>
        /// Gets current state of the process.
        /// </summary>
        /// <param name="process">Process.</param>
        /// <returns>Thread wait reason.</returns>
        ThreadWaitReason GetProcessState(Process process);

        /// <summary>
        /// Gets process by Id.
        /// </summary>
        /// <param name="processId">Process id.</param>
        /// <returns>Process.</returns>
        Process GetProcessById(int processId);

        /// <summary>
        /// Kill provided process.
        /// </summary>
        /// <param name="process">Process.</param>
        void Kill(Process process);

        /// <summary>
        /// Kill provided process and sub process.
        /// </summary>
        /// <param name="process">Process.</param>
        /// <param name="entireProcessTree">Entire process tree.</param>
        Task KillAsync(Process process,bool entireProcessTree);
    }
}
