/*
 * Contract for run-time helpers. They check for or enforce a single running instance, optionally
 * by killing others. They decide whether to continue and handle sync or unenrollment commands with
 * an integer status, passing breakMdmOnlySynchInProgressFlagSet along. They also run unenrollment
 * from arguments.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia
{
    public interface INortaRiaRunnerHelper
    {
        bool CheckSingleInstance(Process current, string processName, Process[] processes);

        Task<bool> EnsureSingleInstanceAsync(bool kill);

        Task<(int statusCode, bool breakMdmOnlySynchInProgressFlagSet)> HandleCommandsAsync(bool singleInstance, bool synchCommand, bool unenrollmentCommand);

        Task<int> HandleUnenrollAsync(IDictionary<string, string> arguments);

        bool ShouldIgnoreOtherInstance(out bool singleInstance);
        bool OkToContinue(bool singleInstance, bool synchCommand, bool unenrollmentCommand, ref bool breakMdmOnlySynchInProgressFlagSet, out int retVal);
    }
}
