using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.ProcessStartHelper;

namespace VELVEREN.Win32.Utilities
{
    public interface IProcessHelper
    {
        int StartProcessAsCurrentUser(string appPath, string cmdLine = null, string workDir = null, bool visible = false, bool setPrivilege = false);

        int StartUnElevatedProcessAsCurrentUser(string processPath, int explorerWaitTimeout = 300);

        Task<int> StartUnElevatedProcessAsCurrentUserAsync(string processPath, int explorerWaitTimeout = 300);

        string GetExecuteablePath(uint processId);

        Process[] GetProcessesByName(string processName, bool throwOnError = true);

        Process GetProcessById(int processId);

        bool IsProcessRunning(int processId);

        Process[] GetProcesses();

        bool HasExited(Process process);

        Process GetCurrentProcess();

        Process Start(string fileName);

        Process Start(string fileName, string arguments);

        Process Start(ProcessStartInfo startInfo);

        void Start(Process process);

        bool TryGetSessionUserToken(ref IntPtr phUserToken);

        Task<bool> WaitForProcessExitAsync(string processName, TimeSpan timeout, bool killOnTimeout, CancellationToken waitCancellation = default(CancellationToken), bool shouldRefreshProcesses = true);

        Task<bool> WaitForProcessExitAsync(string processName, Process[] processes, TimeSpan timeout, bool killOnTimeout, CancellationToken waitCancellation = default(CancellationToken), bool shouldRefreshProcesses = true);

        Task WaitForProcessExitAsync(string processName, Process[] processes, CancellationToken waitCancellation);

        Task<bool> CloseAsync(Process process, int waitCloseTimeout = 5000, bool killIfNeeded = true);

        Task<bool> CloseAsync(Process process, CancellationToken cancellation, bool killIfNeeded = true);

        bool Kill(Process process);

        Task<bool> KillProcessAsync(string processName);

        Task<bool> KillProcessAsync(string processName, int waitCloseTimeout);

        Task<bool> KillProcessAsync(string processName, Process[] processes, int waitCloseTimeout = 5000);

        StreamReader GetProcessStdOutput(Process process);

        int WaitForExplorer(int timeout);

        Task<int> WaitForExplorerAsync(int timeout);

        bool ExecuteCommand(string childProcName, string workingDirectry, string arguments);

        List<IAwProcess> GetProcessesHoldingResource(string path);
    }
}
