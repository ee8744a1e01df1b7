/*
 * Adapts the Windows PackageManager to IPackageManagerWrapper. Query methods convert the platform
 * package lists into PackageDetails through extension methods. Each mutating method casts the
 * local option enum to its Windows counterpart, starts the platform operation, and passes it to
 * HandleOperationAsync. That method waits on a ManualResetEvent signalled by the operation's
 * Completed callback, for up to 240 seconds or until process cancellation. It then maps the final
 * status to true or false.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity.ApplicationDetails;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Common;

using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.WaitHandleExtensions;

using MSGACLog = Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.Appx
{
    /// <summary>
    /// The Appx packagemanager.
    /// </summary>
    public class PackageManagerWrapper : IPackageManagerWrapper
    {
        /// <summary>
        /// One platform PackageManager is created per wrapper and shared by all of its calls.
        /// </summary>
        private readonly Windows.Management.Deployment.PackageManager packageManager;
        /// <summary>
        /// Its Cancellation token lets a process shutdown end the wait in HandleOperationAsync
        /// early.
        /// </summary>
        private readonly IProcessCancellationProvider processCancellationProvider;
        private readonly ILogger<PackageManagerWrapper> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageManagerWrapper"/> class.
        /// </summary>
        /// <param name="processCancellationProvider">processCancellationProvider.</param>
        /// <param name="logger"> Logger.</param>
        public PackageManagerWrapper(IProcessCancellationProvider processCancellationProvider, ILogger<PackageManagerWrapper> logger)
        {
            packageManager = new Windows.Management.Deployment.PackageManager();
            this.processCancellationProvider = processCancellationProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public Task<bool> UpdatePackageAsync(
            System.Uri packageUri,
            IEnumerable<System.Uri> dependencyPackageUris,
            DeploymentOptions deploymentOptions)
        {
            // The cast keeps the numeric value, so every local DeploymentOptions flag must have
            // the same value as its Windows counterpart.
            var options = (Windows.Management.Deployment.DeploymentOptions)deploymentOptions;
            // The operation is already running when it is handed to the waiting helper.
            var updatePackageOperation = packageManager.UpdatePackageAsync(packageUri, dependencyPackageUris, options);
            return HandleOperationAsync(updatePackageOperation);
        }

        /// <inheritdoc/>
        public IEnumerable<PackageDetails> FindPackagesForUser(string userSecurityId)
        {
            // Per the Windows API, an empty SID selects the current user's packages.
            var packages = packageManager.FindPackagesForUser(userSecurityId);
            return packages.GetPackageDetails();
        }

        /// <inheritdoc/>
        public IEnumerable<PackageDetails> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            // The same per-user query as above, narrowed to a single package family.
            var packages = packageManager.FindPackagesForUser(userSecurityId, packageFamilyName);
            return packages.GetPackageDetails();
        }

        /// <inheritdoc/>
        public Task<bool> AddPackageAsync(System.Uri packageUri, IEnumerable<System.Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
        {
            var options = (Windows.Management.Deployment.DeploymentOptions)deploymentOptions;
            // Dependency URIs are passed straight through; a null list is what the AppXManager
            // fallbacks send.
            var addPackageOperation = packageManager.AddPackageAsync(packageUri, dependencyPackageUris, options);
            return HandleOperationAsync(addPackageOperation);
        }

        /// <inheritdoc/>
        public Task<bool> RemovePackageAsync(string packageFullName, RemovalOptions removalOptions)
        {
            // Like the deployment options, removal options are converted by numeric value, so the
            // two enums must line up.
            var options = (Windows.Management.Deployment.RemovalOptions)removalOptions;
            var removePackageOperation = packageManager.RemovePackageAsync(packageFullName, options);
            return HandleOperationAsync(removePackageOperation);
        }

        /// <inheritdoc/>
        public IEnumerable<PackageDetails> FindPackages(string packageFamilyName)
        {
            // Unlike the per-user overloads, this query is not limited to one user.
            var packages = packageManager.FindPackages(packageFamilyName);
            return packages.GetPackageDetails();
        }

        /// <inheritdoc/>
        public Task<bool> RegisterPackageByFullNameAsync(
            string mainPackageFullName,
            IEnumerable<string> dependencyPackageFullNames,
            DeploymentOptions deploymentOptions)
        {
            var options = (Windows.Management.Deployment.DeploymentOptions)deploymentOptions;
            // The same cast-start-wait sequence as add and update, applied to registration by full
            // name.
            var registerPackageByFullNameOperation = packageManager.RegisterPackageByFullNameAsync(mainPackageFullName, dependencyPackageFullNames, options);
            return HandleOperationAsync(registerPackageByFullNameOperation);
        }

        /// <inheritdoc/>
        public IEnumerable<PackageDetailsExtended> FindPackagesForUserExtended(string userSecurityId)
        {
            // The same per-user query as FindPackagesForUser, projected into the extended detail
            // type.
            var packages = packageManager.FindPackagesForUser(userSecurityId);
            return packages.GetPackageDetailsExtended();
        }

        /// <summary>
        /// Helper method to wait for the current operation to be completed.
        /// </summary>
        /// <param name="operation">IAsyncOperationWithProgress{DeploymentResult, DeploymentProgress}.</param>
        /// <param name="timeoutSeconds">Timeout in seconds.</param>
        /// <returns>Task.</returns>
        private async Task<bool> HandleOperationAsync(Windows.Foundation.IAsyncOperationWithProgress<Windows.Management.Deployment.DeploymentResult, Windows.Management.Deployment.DeploymentProgress> operation, int timeoutSeconds = 240)
        {
            // A null operation is reported as a failure rather than waited on.
            if (operation is null)
            {
                logger.LogError("Operation is null");
                return false;
            }

            try
            {
                // The event is disposed when this block ends, yet the platform may still fire
                // Completed later, for example after a timeout.
                using (var mre = new ManualResetEvent(false))
                {
                    // The handler only signals the event. The outcome is read from
                    // operation.Status after the wait.
                    operation.Completed = (progress, status) =>
                    {
                        try
                        {
                            // If the event was already disposed, Set throws
                            // ObjectDisposedException, which the catch ignores.
                            mre.Set();
                        }
                        catch (System.ObjectDisposedException)
                        {
                            // The wait has already ended and the event was released.
                        }
                    };
                    operation.Progress = (result, prog) =>
                    {
                        // Logs only at multiples of ten, e.g. 30 but not 35, so a jump from 29 to
                        // 31 logs nothing for that step.
                        if (prog.percentage % 10 == 0)
                        {
                            logger.LogDebug("AppxInstall {Id}: State : {state} is {percentage} percent done.", result.Id, prog.state, prog.percentage);
                        }
                    };

                    logger.LogInformation("Waiting for operation to complete.");
                    // A false result means the event was not set within the wait. The operation is
                    // then cancelled, and the status checks below report failure.
                    if (!await mre.WaitOneAsync(System.TimeSpan.FromSeconds(timeoutSeconds), processCancellationProvider.Cancellation).ConfigureAwait(false))
                    {
                        logger.LogWarning("operation Timed out");
                        // After Cancel the status may be Canceled or still Started. Either one
                        // falls through to the not-completed branch.
                        operation.Cancel();
                    }

                    if (operation.Status == Windows.Foundation.AsyncStatus.Error)
                    {
                        // we have to call this method, so that this will release allocated handle.
                        var results = operation.GetResults();
                        // ErrorCode comes from the operation itself, and ErrorText from the
                        // DeploymentResult.
                        logger.LogError("Error Occured : {errorCode} - {errorText}", operation.ErrorCode, results.ErrorText);

                        return false;
                    }

                    // Any status other than Completed, including Canceled or Started, counts as
                    // failure.
                    if (operation.Status != Windows.Foundation.AsyncStatus.Completed)
                    {
                        logger.LogError("operation did not complete, {status}", operation.Status);
                        return false;
                    }

                    logger.LogInformation("operation completed, {status}", operation.Status);
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and swallowed, and the method returns false below.
                logger.LogError(ex, "Exception during HandleOperationAsync");
            }

            return false;
        }
    }
}
