/*
 * Runs a deploy command with given arguments, returning a process result, and checks whether that
 * command exists.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Process;

namespace VELVEREN.Win32.Utilities.ProcessStartHelper
{
    public interface IDeployCommandExecutor
    {
        Task<ProcessResult> ExecuteProcessAsync(string commandLineArgs);

        bool CheckIfDeployCmdExists();
    }
}
