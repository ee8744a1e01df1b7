/*
 * Wraps a process started from ProcessStartInfo, exposing its output and error streams, its exit
 * state and a timed wait. It also looks up processes by name and stops a recovery executable for
 * maintenance.
 */
using System.Diagnostics;
using System.IO;

namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface
{
    public interface IProcessWrapper
    {
        StreamReader StandardOutput { get; }

        StreamReader StandardError { get; }

        bool HasExited { get; }

        int ExitCode { get; }

        bool Start(ProcessStartInfo info);

        Process[] GetProcessesByName(string processName);

        bool WaitForExit(int timeOut);
         
        void StopRecoveryProcessForMaintenance(string exeName);
    }
}
