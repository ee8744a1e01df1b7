/*
 * Wraps a ProcessStartInfo with an optional wait timeout and a flag, true by default, to kill the
 * whole process tree on timeout.
 */
using System.Diagnostics;

namespace VELVEREN.Win32.Agent.Entity.Process
{
    public class ProcessStartInformation
    {
        public bool KillEntireProcessTreeOnTimeout { get; set; } = true;

        /// <summary>
        /// Defaults give a hidden, windowless process with both streams redirected and
        /// UseShellExecute false, which .NET requires for redirection; Verb only has effect with
        /// shell execute, so passing a verb also needs useShellExecute true.
        /// </summary>
        public ProcessStartInformation(string fileName = "", string workingDirectory = "", string arguments = "", bool errorDialog = false, bool createNoWindow = true,
                                        bool redirectStandardOutput = true, bool redirectStandardError = true, bool useShellExecute = false, ProcessWindowStyle windowStyle = ProcessWindowStyle.Hidden,
                                        int? timeOut = null, string verb = "")
        {
            ProcessStartInfo = new ProcessStartInfo()
            {
                FileName = fileName,
                WorkingDirectory = workingDirectory,
                Arguments = arguments,
                ErrorDialog = errorDialog,
                CreateNoWindow = createNoWindow,
                WindowStyle = windowStyle,
                RedirectStandardOutput = redirectStandardOutput,
                RedirectStandardError = redirectStandardError,
                UseShellExecute = useShellExecute,
                Verb = verb
            };

            WaitforExitTimeOut = timeOut;
        }

        public ProcessStartInformation(ProcessStartInfo processStartInfo, int? timeOut = null)
        {
            // Keeps the caller's ProcessStartInfo reference, so later changes to that object show
            // through here.
            ProcessStartInfo = processStartInfo;
            WaitforExitTimeOut = timeOut;
        }

        public ProcessStartInfo ProcessStartInfo { get; set; }

        public int? WaitforExitTimeOut { get; set; }
    }
}
