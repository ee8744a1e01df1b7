/*
 * Reads the device's services or processes from the device management provider, maps each one to a
 * small serializable detail record and writes the list as indented JSON to a per-category text
 * file in an Environment subfolder. CreateEnvironmentLogFile supplies the path for both collection
 * methods. The file is made only after data has been found, so a null or empty result leaves no
 * file and only an information log. Each collection method catches and logs its own failures, so
 * one category failing does not stop the other.
 */
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Logging;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

namespace EvviNo.WUA.Diagnostic.Business.DeviceEnvironment.Helper
{
    /// <summary>
    /// Implements methods to fetch environment(process and service) details and process it.
    /// </summary>
    public class EnvironmentCollectionHelper : IEnvironmentCollectionHelper
    {
        private readonly IFileSystemWrapper fileSystem;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly ILogger<EnvironmentCollectionHelper> logger;

        /// <summary>
        /// Chains to the full constructor with a logger from the shared Log factory.
        /// </summary>
        public EnvironmentCollectionHelper(
            IFileSystemWrapper fileSystem, IDeviceManagementProvider deviceManagementProvider)
            : this(fileSystem, deviceManagementProvider, Log.CreateLogger<EnvironmentCollectionHelper>())
        {
        }

        public EnvironmentCollectionHelper(
            IFileSystemWrapper fileSystem,
            IDeviceManagementProvider deviceManagementProvider,
            ILogger<EnvironmentCollectionHelper> logger)
        {
            this.fileSystem = fileSystem;
            this.deviceManagementProvider = deviceManagementProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Creates the Environment subfolder under directoryPath and an empty file named after the
        /// type, e.g. directoryPath\Environment\Process.txt, then returns that path.
        /// </summary>
        public string CreateEnvironmentLogFile(string directoryPath, EnvironmentType environmentType)
        {
            // FullName is taken from the directory the wrapper created, so the returned path is
            // built on the resolved folder.
            var environmentFolderPath = this.fileSystem.CreateDirectory(Path.Combine(directoryPath, "Environment")).FullName;
            var filePath = Path.Combine(environmentFolderPath, environmentType.ToString() + ".txt");
            // The creation stream is disposed at once so the writer opened later can open the
            // file.
            this.fileSystem.CreateFile(filePath).Dispose();
            return filePath;
        }

        /// <summary>
        /// Collects the service details in the device.
        /// </summary>
        /// <param name="directoryPath">File location path.</param>
        public void CollectServiceDetails(string directoryPath)
        {
            try
            {
                var deviceServices = this.deviceManagementProvider.GetServices();

                // Null and empty are treated alike: the method returns before any file is created.
                if (deviceServices == null || deviceServices.Count == 0)
                {
                    this.logger.LogInformation("No Windows services found on the device.");
                    return;
                }

                // The list is materialized before the file is created, so an exception while
                // mapping leaves no file behind; Name takes the service's display name.
                var serviceDetails = deviceServices.Select(deviceService => new ServiceDetail
                {
                    Name = deviceService.DisplayName,
                    Type = deviceService.ServiceType,
                    StartMode = deviceService.StartMode,
                    State = deviceService.State,
                    Status = deviceService.Status,
                    ExitCode = Convert.ToString(deviceService.ExitCode),
                }).ToList();

                var filePath = this.CreateEnvironmentLogFile(directoryPath, EnvironmentType.Service);

                // Write to file.
                using (var writer = this.fileSystem.GetStreamWriter(filePath, true))
                {
                    // Indented JSON keeps one property per line so the file stays readable in the
                    // package.
                    writer.Write(JsonConvert.SerializeObject(serviceDetails, Formatting.Indented));
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed, so the parallel caller keeps collecting the
                // other categories.
                this.logger.LogError(exception, "Error while fetching services.");
            }
        }

        /// <summary>
        /// Collects the process details in the device.
        /// </summary>
        /// <param name="directoryPath">File location path.</param>
        public void CollectProcessDetails(string directoryPath)
        {
            try
            {
                var deviceProcesses = this.deviceManagementProvider.GetProcesses();

                // As with services, null and empty both log and return without writing a file.
                if (deviceProcesses == null || deviceProcesses.Count == 0)
                {
                    this.logger.LogInformation("No processes found on the device.");
                    return;
                }

                // CreationDate is formatted with the invariant culture so the text does not change
                // with the device's regional settings.
                var processDetails = deviceProcesses.Select(deviceProcess => new ProcessDetail
                {
                    Name = deviceProcess.Name,
                    CreationDate = Convert.ToString(deviceProcess.CreationDate, CultureInfo.InvariantCulture),
                    ExecutablePath = deviceProcess.ExecutablePath,
                }).ToList();

                var filePath = this.CreateEnvironmentLogFile(directoryPath, EnvironmentType.Process);

                // Write to file.
                using (var writer = this.fileSystem.GetStreamWriter(filePath, true))
                {
                    writer.Write(JsonConvert.SerializeObject(processDetails, Formatting.Indented));
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed, like the service path, so a process failure does not
                // affect service collection.
                this.logger.LogError(exception, "Error while fetching processes.");
            }
        }
    }
}
