using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AppManagerBusiness.Handlers;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Maps a file type to the executor that installs or uninstalls it.
    /// </summary>
    public interface IFileExecutionFactory
    {
        /// <summary>
        /// Get the require handler for the specified file type
        /// </summary>
        /// <param name="fileType">File type used to install/uninstall application</param>
        /// <returns>File hanlder to install/uninstall the application</returns>
        public IExecuteFile GetHandler(FileType fileType);
    }
}
