using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Each implementation handles one file type chosen by IFileExecutionFactory.
    /// </summary>
    public interface IExecuteFile
    {
        /// <summary>
        /// Checks whether the file specified by the provisioining agent is valid file type
        /// </summary>
        /// <param name="filePath">Path of the file used to execute the Provisioning job</param>
        /// <returns>True is the file specified is valid one else false</returns>
        public bool Validate(string filePath, string[] arguments);

        /// <summary>
        /// Executes the file specified by the provisioning agent
        /// </summary>
        /// <param name="filePath">Path of the file used to execute the Provisioning job</param>
        /// <param name="arguments">Arguments to the file use to execute the Provisioning job</param>
        /// <param name="timeOut">Time out value for the execution of the installation file</param>
        /// <returns>Execution result</returns>
        public Task<ExecutionResult> ExecuteAsync(string filePath, string[] arguments, int timeOut = 0);

        /// <summary>
        /// Retrieves the actual error message from the log generated during the installation/uninstallation
        /// </summary>
        /// <returns>Error message occured during the installation/uninstallation</returns>
        public string GetErrorFromLogFile();
    }
}
