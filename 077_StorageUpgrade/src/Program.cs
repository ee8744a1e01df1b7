/*
 * Copies agent storage from a legacy "Data" folder under the agent binary path to the agent data
 * path, then runs the storage upgrade handler on the copy. Main builds a DI container and exits
 * with 0 early when there is no legacy folder or the handler reports the data already migrated.
 * Otherwise it removes any leftover target, copies the tree and upgrades it. Any exception deletes
 * the new location. The final exit code is 0 only when the upgrade handler returns true, otherwise
 * -1.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

using System;
using System.IO;
using System.Threading.Tasks;

using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Storage.LiteDB.Upgrade;
using EvviNo.Hub.Storage.LiteDB.Upgrade.DI;
using EvviNo.Hub.Win32Agent.DI;

namespace StorageUpgrade
{
    public class Program
    {
        /// <summary>
        /// Static so DeleteDirectory and the unhandled-exception handler can log too; it stays null
        /// until setup reaches it, hence the null-conditional calls.
        /// </summary>
        private static ILogger<Program> logger;

        public static async Task Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Declared outside the try so the catch can remove a partial copy; still null if setup
            // fails before the data path is read, which DeleteDirectory ignores.
            string newDataLocation = null;
            bool success = false;

            try
            {
                var serviceCollection = new ServiceCollection();
                serviceCollection.ConfigureLogger();
                // Logger created before the container exists, so failures while building it can be
                // logged; the container's logger replaces it once the provider is built.
                logger = Log.CreateLogger<Program>();
                Log.LogAssemblyInfo(logger, args);
                // The one static wrapper instance is shared through the container and cancelled in
                // the outer finally when the run ends.
                serviceCollection.TryAddSingleton<IProcessCancellationProvider>(CancellationWrapper);
                serviceCollection.AddProvider().AddWin32UtilitiesMinimum().AddUpgradeProviders().AddDeviceManagement();
                var serviceProvider = serviceCollection.BuildServiceProvider();
                try
                {
                    logger = serviceProvider.GetRequiredService<ILogger<Program>>();
                    ServiceProviderHandle.ServiceProvider = serviceProvider;
                    var helper = serviceProvider.GetService<IHelper>();
                    var legacyDataPath = Path.Combine(helper.AgentBinaryPath, "Data");
                    newDataLocation = helper.AgentDataPath;

                    if (!Directory.Exists(legacyDataPath))
                    {
                        logger.LogInformation("Legacy data folder not found. Nothing to do.");
                        Environment.Exit(0);
                    }

                    var upgradeHandler = serviceProvider.GetService<IStorageUpgradeHandler>();

                    // An existing target that the handler does not report as migrated is treated
                    // as leftover; it is deleted because the copy refuses to overwrite files.
                    if (Directory.Exists(newDataLocation))
                    {
                        if (await upgradeHandler.DataMigratedAsync().ConfigureAwait(false))
                        {
                            logger.LogInformation("Data already migrated to new location. Cannot proceed.");
                            Environment.Exit(0);
                        }
                        else
                        {
                            DeleteDirectory(newDataLocation);
                        }
                    }

                    logger.LogInformation("Copying from legacy data path: {legacyDataPath} to new data path: {newDataLocation}.", legacyDataPath, newDataLocation);
                    DirectoryCopy(legacyDataPath, newDataLocation);

                    // A false result rolls nothing back; it only turns the exit code into -1.
                    success = await upgradeHandler.HandleStorageUpgradeAsync().ConfigureAwait(false);
                    logger.LogInformation("Storage upgrade complete.");
                }
                finally
                {
                    if (serviceProvider != null)
                    {
                        await serviceProvider.DisposeAsync();
                    }
                }
            }
            catch (Exception e)
            {
                EventLogger.LogError("Failed to upgrade storage " + e);
                logger?.LogError(e, "Failed to upgrade storage");
                DeleteDirectory(newDataLocation);
            }
            finally
            {
                CancellationWrapper.CancellationSource.Cancel();
            }

            Environment.Exit(success ? 0 : -1);
        }

        /// <summary>
        /// Recursive copy that returns silently for a missing source; for example, Data/a.db and
        /// Data/sub/b.db become dest/a.db and dest/sub/b.db.
        /// </summary>
        private static void DirectoryCopy(string sourcePath, string destPath)
        {
            var dir = new DirectoryInfo(sourcePath);

            if (!dir.Exists) { return; }

            var dirs = dir.GetDirectories();
            Directory.CreateDirectory(destPath);

            foreach (var file in dir.GetFiles())
            {
                var targetFilePath = Path.Combine(destPath, file.Name);
                // Overwrite is false, so an existing target file throws, and Main's catch then
                // deletes the whole new location.
                file.CopyTo(targetFilePath, false);
            }

            foreach (var subDir in dirs)
            {
                var newPath = Path.Combine(destPath, subDir.Name);
                DirectoryCopy(subDir.FullName, newPath);
            }
        }

        /// <summary>
        /// Failures are logged but never rethrown, so cleanup inside Main's catch cannot mask the
        /// original error or stop the exit.
        /// </summary>
        private static void DeleteDirectory(string path)
        {
            try
            {
                logger?.LogDebug("Attempting to delete {path}.", path);

                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }

                // Logged even when the path was null or absent and nothing was deleted.
                logger?.LogDebug("Deleted {path}.", path);
            }
            catch (Exception e)
            {
                EventLogger.LogError("Failed to delete new storage location." + e);
                logger?.LogError(e, "Failed to delete new storage location.");
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The handler only logs the message; it does not stop the process from terminating.
            Exception ex = e.ExceptionObject as Exception;
            logger?.LogCritical("CurrentDomain_UnhandledException -- {Message}", ex?.Message);
        }

        private static readonly CancellationWrapper CancellationWrapper = new CancellationWrapper();
    }
}
