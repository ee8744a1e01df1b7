using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

namespace EvviNo.WUA.Diagnostic.Business.DeviceEnvironment.Helper
{
    /// <summary>
    /// Interface for environment collection helper.
    /// </summary>
    public interface IEnvironmentCollectionHelper
    {
        /// <summary>
        /// Create environment log file.
        /// </summary>
        /// <param name="directoryPath">The directory to save the log file.</param>
        /// <param name="environmentType">The chosen environment log category.</param>
        string CreateEnvironmentLogFile(string directoryPath, EnvironmentType environmentType);

        /// <summary>
        /// Collect the service details in the device.
        /// </summary>
        /// <param name="directoryPath">File location path.</param>
        void CollectServiceDetails(string directoryPath);

        /// <summary>
        /// Collect the process details in the device.
        /// </summary>
        /// <param name="directoryPath">File location path.</param>
        void CollectProcessDetails(string directoryPath);
    }
}
