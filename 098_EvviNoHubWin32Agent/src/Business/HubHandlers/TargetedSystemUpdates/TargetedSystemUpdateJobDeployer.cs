/*
 * Queues targeted system updates through the deploy command executor by writing the manifests
 * received from the hub to files and passing each file to a command. The queue and refresh
 * operations each create a new working directory under the agent's data folder, write their
 * manifests there and make one executor call per file. Whatever the outcome, they delete that
 * directory in a finally block. Both share a static semaphore, so across all instances at most
 * three of these operations run at once. Failures come back as a ProcessResult with ExitCode 1
 * rather than as exceptions. Stop-tracking sends a single command and uses neither files nor the
 * semaphore.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates
{
    public class TargetedSystemUpdateJobDeployer : ITargetedSystemUpdateJobDeployer
    {
        /// <summary>
        /// Static, so the limit of three concurrent queue or refresh operations holds across every
        /// instance of this class; each WaitAsync is paired with a Release in a finally block.
        /// </summary>
        private static readonly SemaphoreSlim InstallLock = new SemaphoreSlim(3, 3);
        /// <summary>
        /// Environment variables are expanded once, when the type is first initialized; each call's
        /// working directory is created beneath this path.
        /// </summary>
        private static readonly string BasePath = Environment.ExpandEnvironmentVariables("%programdata%\\Lanvaren\\UnifiedAgent\\Data");
        private static readonly string ContentManifestsSubDirectory = "ContentManifests";
        private static readonly string DeploymentManifestsSubDirectory = "DeploymentManifests";
        private static readonly string UpdatePoliciesSubDirectory = "UpdatePolicies";
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IDeployCommandExecutor deployCommandExecutor;
        private readonly ILogger<TargetedSystemUpdateJobDeployer> logger;

        public TargetedSystemUpdateJobDeployer(IFileSystemWrapper fileSystemWrapper, IDeployCommandExecutor deployCommandExecutor, ILogger<TargetedSystemUpdateJobDeployer> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.deployCommandExecutor = deployCommandExecutor;
            this.logger = logger;
        }

        /// <summary>
        /// The refresh and stop-tracking methods use this as a guard: when it reports false they
        /// return ExitCode 1 without taking the semaphore or touching the disk. The queue method
        /// doesn't call it.
        /// </summary>
        public bool CheckIfDeployCmdExists()
        {
            return deployCommandExecutor.CheckIfDeployCmdExists();
        }

        public async Task<ProcessResult> QueueTargetedSystemUpdateInstallationAsync(TargetedSystemUpdateResponse targetedSystemUpdateResponse)
        {
            Enforce.NotNull(targetedSystemUpdateResponse, nameof(targetedSystemUpdateResponse));

            // The random GUID in "N" format (32 hex digits, no hyphens) gives each call its own
            // directory, so two calls for the same identifier don't share or delete each other's
            // files.
            string baseDirectoryPath = Path.Combine(BasePath, string.Concat(targetedSystemUpdateResponse.TargetedSystemUpdateIdentifier, "-", Guid.NewGuid().ToString("N")));
            string contentManifestsDirectoryPath = Path.Combine(baseDirectoryPath, ContentManifestsSubDirectory);
            string deploymentManifestsDirectoryPath = Path.Combine(baseDirectoryPath, DeploymentManifestsSubDirectory);

            var processResult = new ProcessResult();

            try
            {
                // Acquired inside the try so the finally releases it on every path, including the
                // early return below.
                await InstallLock.WaitAsync().ConfigureAwait(false);

                // Both manifest kinds are required. An empty list of either ends the call with
                // ExitCode 1 and a message before any directory is created, so the cleanup in
                // finally finds nothing to delete.
                if (targetedSystemUpdateResponse.ContentManifests.Count == 0 || targetedSystemUpdateResponse.DeploymentManifests.Count == 0)
                {
                    processResult.ExitCode = 1;
                    processResult.StandardOutput = $"Could not find content manifest/deployment manifest for targeted system update - {targetedSystemUpdateResponse.TargetedSystemUpdateIdentifier} ";
                    return processResult;
                }

                CreateDirectoryIfNotPresent(baseDirectoryPath);

                CreateDirectoryIfNotPresent(contentManifestsDirectoryPath);

                CreateDirectoryIfNotPresent(deploymentManifestsDirectoryPath);

                // Each manifest string goes into its own file with a random name; the debug log
                // records the full manifest text.
                foreach (string contentManifest in targetedSystemUpdateResponse.ContentManifests)
                {
                    string contentManifestPath = Path.Combine(contentManifestsDirectoryPath, $"CM_{Guid.NewGuid().ToString("N")}.xml");

                    logger.LogDebug("The content manifest for targeted system update with identifier {TargetedSystemUpdateIdentifier} is being written to file {FilePath} and contains {@ContentManifest}",
                        targetedSystemUpdateResponse.TargetedSystemUpdateIdentifier,
                        contentManifestPath,
                        contentManifest);

                    fileSystemWrapper.WriteAllText(contentManifestPath, contentManifest);
                }

                foreach (string deployManifest in targetedSystemUpdateResponse.DeploymentManifests)
                {
                    string deployManifestPath = Path.Combine(deploymentManifestsDirectoryPath, $"DM_{Guid.NewGuid().ToString("N")}.xml");

                    logger.LogDebug("The deploy manifest for targeted system update with identifier {TargetedSystemUpdateIdentifier} is being written to file {FilePath} and contains {@DeployManifest}",
                        targetedSystemUpdateResponse.TargetedSystemUpdateIdentifier,
                        deployManifestPath,
                        deployManifest);

                    fileSystemWrapper.WriteAllText(deployManifestPath, deployManifest);
                }

                var executionOutput = new List<ProcessResult>();

                // Files are read back from the directory rather than from the list, so the order
                // of /addcm calls follows the enumeration and not the order of ContentManifests.
                // Every file is submitted even after an earlier one fails; the results are judged
                // only after all calls.
                foreach (var filePath in fileSystemWrapper.EnumerateFiles(contentManifestsDirectoryPath, "*.xml"))
                {
                    logger.LogDebug("Calling /addcm for content manifest file {File}", filePath);

                    executionOutput.Add(await deployCommandExecutor.ExecuteProcessAsync($"/addcm \"{filePath}\"").ConfigureAwait(false));
                }

                // All content manifests are added before any deployment manifest.
                foreach (var filePath in fileSystemWrapper.EnumerateFiles(deploymentManifestsDirectoryPath, "*.xml"))
                {
                    logger.LogDebug("Calling /adddm for content manifest file {File}", filePath);

                    executionOutput.Add(await deployCommandExecutor.ExecuteProcessAsync($"/adddm \"{filePath}\"").ConfigureAwait(false));
                }

                // Policy data is optional. When present it is serialized to JSON in its own
                // subdirectory, in a file named by the current tick count, and registered with
                // /addpolicy under /appid for this update's identifier.
                if (targetedSystemUpdateResponse.PolicyData != null)
                {
                    string policiesDirectoryPath = Path.Combine(baseDirectoryPath, UpdatePoliciesSubDirectory);
                    CreateDirectoryIfNotPresent(policiesDirectoryPath);

                    var policyDataFilePath = Path.Combine(policiesDirectoryPath, $"UP_{DateTime.Now.Ticks}.json");

                    fileSystemWrapper.WriteAllText(policyDataFilePath, Serialize.ToJson(targetedSystemUpdateResponse.PolicyData));

                    logger.LogDebug("Calling /addpolicy for policy file {File}", policyDataFilePath);

                    executionOutput.Add(await deployCommandExecutor.ExecuteProcessAsync($"/appid {targetedSystemUpdateResponse.TargetedSystemUpdateIdentifier}  /addpolicy \"{policyDataFilePath}\"").ConfigureAwait(false));
                }

                // Installation runs only if every add command exited with 0. For example, two
                // content manifests, one deployment manifest and no policy give three results, and
                // a single non-zero code among them skips the install. On success the install
                // command's own ProcessResult, including its exit code, becomes the return value.
                if (executionOutput.All(x => x.ExitCode == 0))
                {
                    var installCommand = $"/deploy install {targetedSystemUpdateResponse.TargetedSystemUpdateIdentifier}";

                    logger.LogDebug("Calling /deploy install for targeted system update {TargetedSystemUpdate}", targetedSystemUpdateResponse.TargetedSystemUpdateIdentifier);

                    processResult = await deployCommandExecutor.ExecuteProcessAsync(installCommand).ConfigureAwait(false);
                }
                else
                {
                    // The add results are discarded here; only ExitCode 1 is returned, with
                    // StandardOutput left unset.
                    processResult.ExitCode = 1;

                    logger.LogError("Failed to queue targeted system update installation with identifier {TargetedSystemUpdateIdentifier}", targetedSystemUpdateResponse.TargetedSystemUpdateIdentifier);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a file write or the executor, becomes ExitCode
                // 1. If it happens during the install call, the returned result is the original
                // empty one with ExitCode set.
                processResult.ExitCode = 1;

                logger.LogError(ex, "Error while queuing targeted system update with identifier {TargetedSystemUpdateIdentifier} for installation.", targetedSystemUpdateResponse.TargetedSystemUpdateIdentifier);
            }
            finally
            {
                // Runs on every path once the try has begun: it frees the semaphore slot, then
                // recursively deletes the working directory with every manifest and policy file
                // written for this call.
                InstallLock.Release();
                if (fileSystemWrapper.IsDirectoryExists(baseDirectoryPath))
                {
                    fileSystemWrapper.DeleteDirectory(baseDirectoryPath, true);
                }
            }

            return processResult;
        }

        public async Task<ProcessResult> RefreshTargetedSystemUpdateUrlsAsync(
            Requests.TargetedSystemUpdates.TargetedSystemUpdateRefreshUrlsRequest targetedSystemUpdateRefreshUrlsRequest)
        {
            Enforce.NotNull(targetedSystemUpdateRefreshUrlsRequest, nameof(targetedSystemUpdateRefreshUrlsRequest));

            string baseDirectoryPath = Path.Combine(BasePath, string.Concat(targetedSystemUpdateRefreshUrlsRequest.TargetedSystemUpdateUuid, "-", Guid.NewGuid().ToString("N")));
            string contentManifestsDirectoryPath = Path.Combine(baseDirectoryPath, ContentManifestsSubDirectory);

            var processResult = new ProcessResult();

            // This check happens before the try, so the early return neither waits on nor releases
            // the semaphore.
            if (!CheckIfDeployCmdExists())
            {
                processResult.ExitCode = 1;
                processResult.StandardOutput = $"DeployCmd.exe does not exist when attempting to refresh URLs for targeted system update - {targetedSystemUpdateRefreshUrlsRequest.TargetedSystemUpdateUuid} ";
                return processResult;
            }

            try
            {
                await InstallLock.WaitAsync().ConfigureAwait(false);

                // Only content manifests are needed here. An empty list returns ExitCode 1, which
                // also keeps the All check below from passing with zero results.
                if (targetedSystemUpdateRefreshUrlsRequest.ContentManifests.Count == 0)
                {
                    processResult.ExitCode = 1;
                    processResult.StandardOutput = $"Could not find content manifest for targeted system update - {targetedSystemUpdateRefreshUrlsRequest.TargetedSystemUpdateUuid} ";
                    return processResult;
                }

                CreateDirectoryIfNotPresent(baseDirectoryPath);

                CreateDirectoryIfNotPresent(contentManifestsDirectoryPath);

                foreach (string contentManifest in targetedSystemUpdateRefreshUrlsRequest.ContentManifests)
                {
                    string contentManifestPath = Path.Combine(contentManifestsDirectoryPath, $"CM_{Guid.NewGuid().ToString("N")}.xml");

                    logger.LogDebug("The content manifest for targeted system update with identifier {TargetedSystemUpdateIdentifier} is being written to file {FilePath} and contains {@ContentManifest}",
                        targetedSystemUpdateRefreshUrlsRequest.TargetedSystemUpdateUuid,
                        contentManifestPath,
                        contentManifest);

                    fileSystemWrapper.WriteAllText(contentManifestPath, contentManifest);
                }

                var executionOutput = new List<ProcessResult>();

                foreach (var filePath in fileSystemWrapper.EnumerateFiles(contentManifestsDirectoryPath, "*.xml"))
                {
                    logger.LogDebug("Calling /refreshcm for content manifest file {File}", filePath);

                    // Each file is passed together with the quoted update UUID; as in the queue
                    // method, every file is tried before the results are judged.
                    executionOutput.Add(await deployCommandExecutor.ExecuteProcessAsync($"/refreshcm \"{targetedSystemUpdateRefreshUrlsRequest.TargetedSystemUpdateUuid}\" \"{filePath}\"").ConfigureAwait(false));
                }

                // Success is reported as ExitCode 0 with no StandardOutput, and no further command
                // follows, unlike the install step of the queue method.
                if (executionOutput.All(x => x.ExitCode == 0))
                {
                    processResult.ExitCode = 0;
                }
                else
                {
                    processResult.ExitCode = 1;
                    logger.LogError("Failed to refresh all content manifests for targeted system update with identifier {TargetedSystemUpdateIdentifier}", targetedSystemUpdateRefreshUrlsRequest.TargetedSystemUpdateUuid);
                }
            }
            catch (Exception ex)
            {
                processResult.ExitCode = 1;
                logger.LogError(ex, "Error while refreshing content manifests for targeted system update with identifier {TargetedSystemUpdateIdentifier}.", targetedSystemUpdateRefreshUrlsRequest.TargetedSystemUpdateUuid);
            }
            finally
            {
                InstallLock.Release();
                if (fileSystemWrapper.IsDirectoryExists(baseDirectoryPath))
                {
                    fileSystemWrapper.DeleteDirectory(baseDirectoryPath, true);
                }
            }

            return processResult;
        }

        public async Task<ProcessResult> QueueTargetedSystemUpdateStopTrackingRequestAsync(Guid targetedSystemUpdateUuid)
        {
            var processResult = new ProcessResult();

            if (!CheckIfDeployCmdExists())
            {
                processResult.ExitCode = 1;
                processResult.StandardOutput = $"DeployCmd.exe does not exist when attempting to stop tracking targeted system update - {targetedSystemUpdateUuid}";
                return processResult;
            }

            try
            {
                // The "B" format writes the GUID in braces with hyphens, as in
                // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}. This path uses no semaphore and no
                // files, and returns the executor's result unchanged.
                var untrackCommand = $"/deploy uninstall {targetedSystemUpdateUuid:B}";
                logger.LogDebug("Queueing stop tracking request for Targeted System Update Id: {TargetedSystemUpdateUuid}", targetedSystemUpdateUuid);
                return await deployCommandExecutor.ExecuteProcessAsync(untrackCommand).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Only exceptions from the executor call reach here; they are logged and become
                // ExitCode 1.
                logger.LogError(ex, "Error while queuing stop tracking request for Targeted System Update Id: {TargetedSystemUpdateUuid}", targetedSystemUpdateUuid);
                processResult.ExitCode = 1;
                return processResult;
            }
        }

        /// <summary>
        /// Checks first so an existing directory is left alone; used for the working directory and
        /// each of its subdirectories.
        /// </summary>
        private void CreateDirectoryIfNotPresent(string path)
        {
            if (!fileSystemWrapper.IsDirectoryExists(path))
            {
                fileSystemWrapper.CreateDirectory(path);
            }
        }
    }
}
