using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Supplies a path where an executor can write its error output.
    /// </summary>
    public interface IFileExecutionHelper
    {
        /// <summary>
        /// Creates the temporary error file path to log the error occurred during the execution of the install/uninstall
        /// </summary>
        string CreateErrorFilePath();
    }
}
