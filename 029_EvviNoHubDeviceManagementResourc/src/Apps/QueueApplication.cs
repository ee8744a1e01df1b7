/*
 * Stages an application install with the deploy tool, then records tracking, dependency and
 * workflow data for it, and also queues uninstalls. An install call waits on a shared three-slot
 * semaphore and resolves the enrolled user SID. It writes each content and deployment manifest
 * into a fresh per-call folder and registers every file, plus any policy file, with the deploy
 * tool. Only if all of those steps return exit code 0 does it issue the final deploy install
 * command. After that it updates tracked resources, app dependencies and workflow resource
 * actions, in that order. A finally block always releases the semaphore and deletes the per-call
 * folder.
 */
namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
    using LanvaRen.UEM.SyncML.Generator.Xsd;
    using VELVEREN.Win32.Agent.Entity.Process;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.ProcessStartHelper;
    using VELVEREN.Win32.Utilities.UnifiedAppSample;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using Core.Model;
    using Core.Provider;
    using Entities;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <inheritdoc />
    public class QueueApplication : IQueueApplication
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IDeployCommandExecutor deployCommandExecutor;
        private readonly ILogger<QueueApplication> logger;
        private readonly IWorkflowResourceActionProvider workflowResourceActionProvider;
        private readonly IUnifiedAppSampleUtility unifiedAppSampleUtility;
        private readonly ISfdUtility sfdUtility;
        private readonly IHelper helper;
        private readonly IAppDependencyProvider appDependencyProvider;
        private readonly IQueueApplicationRegistryOperation queueApplicationRegistryOperation;
        private readonly IContentManifestHelper contentManifestHelper;
        /// <summary>
        /// Static, so every instance shares it: at most three install queue operations run at once
        /// across the process, and further callers wait asynchronously in WaitAsync.
        /// </summary>
        private static readonly SemaphoreSlim ApplicationInstallLock = new SemaphoreSlim(3, 3);

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueApplication"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">file system wrapper object</param>
        /// <param name="deployCommandExecutor">command executor object</param>
        /// <param name="logger">logger object for queue application operations</param>
        /// <param name="helper">UAC helper for enrollment user operations</param>
        /// <param name="appDependencyProvider">app dependency provider</param>
        /// <param name="workflowResourceActionProvider">resource actions provider for workflows</param>
        /// <param name="unifiedAppSampleUtility">unified app sample utils for checking feature flags</param>
        /// <param name="sfdUtility">SFD utils for checking feature flags</param>
        /// <param name="queueApplicationRegistryOperation">queue application registry operations</param>
        public QueueApplication(
            IFileSystemWrapper fileSystemWrapper,
            IDeployCommandExecutor deployCommandExecutor,
            ILogger<QueueApplication> logger,
            IHelper helper,
            IAppDependencyProvider appDependencyProvider,
            IWorkflowResourceActionProvider workflowResourceActionProvider,
            IUnifiedAppSampleUtility unifiedAppSampleUtility,
            ISfdUtility sfdUtility,
            IQueueApplicationRegistryOperation queueApplicationRegistryOperation,
            IContentManifestHelper contentManifestHelper)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.deployCommandExecutor = deployCommandExecutor;
            this.logger = logger;
            this.helper = helper;
            this.appDependencyProvider = appDependencyProvider;
            this.workflowResourceActionProvider = workflowResourceActionProvider;
            this.unifiedAppSampleUtility = unifiedAppSampleUtility;
            this.sfdUtility = sfdUtility;
            this.queueApplicationRegistryOperation = queueApplicationRegistryOperation;
            this.contentManifestHelper = contentManifestHelper;
        }

        /// <inheritdoc/>
        public bool CheckIfDeployCmdExists()
        {
            return this.deployCommandExecutor.CheckIfDeployCmdExists();
        }

        /// <inheritdoc />
        public async Task<ProcessResult> QueueApplicationInstallationAsync(
            ApplicationResponse applicationEntity,
            ApplicationProcessingRequest applicationProcessingRequest,
            RollbackAppDetails rollbackAppDetails = null,
            bool isCMEncryptionEnabled = false)
        {
            // Each call gets its own working folder named from the application identifier plus a
            // new GUID. This keeps two concurrent installs of the same app from overwriting each
            // other's manifests, and lets the finally block delete the whole tree.
            var basePath = Environment.ExpandEnvironmentVariables("%programdata%\\Lanvaren\\UnifiedAgent\\Data");
            var baseDirectoryPath = Path.Combine(basePath, $"{applicationEntity.ApplicationIdentifier}-{Guid.NewGuid().ToString("N")}");
            var contentManifestsDirectoryPath = Path.Combine(baseDirectoryPath, "ContentManifests");
            var deploymentManifestsDirectoryPath = Path.Combine(baseDirectoryPath, "DeploymentManifests");
            var processResult = new ProcessResult();

            try
            {
                bool isRequiredApp = applicationProcessingRequest.IsRequiredApp;
                string workflowUuid = applicationProcessingRequest.WorkflowUuid;

                // The wait sits inside the try, so the finally block's Release pairs with it on
                // every exit path, including the early returns below.
                await QueueApplication.ApplicationInstallLock.WaitAsync().ConfigureAwait(false);

                // This command will be appended to the app install/uninstall command to establish the user context
                string userCommand = string.Empty;

                // The SID is fetched for every install, not only user-context ones, because it is
                // also used below for the SFD common registry, the rollback user and the
                // tracked-resource registry paths.
                string enrolledUserSid = await this.helper.GetValidEnrollmentUserSidAsync().ConfigureAwait(false);

                // only update the user command if the entitled user sid is present.
                if (string.Equals(applicationEntity.InstallContext, "User", StringComparison.OrdinalIgnoreCase))
                {
                    // for user applications, /user switch is mandatory, checking if enrollment user is available.
                    if (string.IsNullOrWhiteSpace(enrolledUserSid))
                    {
                        // Exit code 2 marks a user-context app with no usable user. It is returned
                        // before any folder or manifest is written.
                        processResult.ExitCode = 2;
                        processResult.StandardError = "Either user session not available or user session is not valid for execution";
                        return processResult;
                    }

                    // The trailing space lets the switch be prefixed directly to the next one,
                    // e.g. "/user S-x /addcm ..." or "/enable required /user S-x /deploy install
                    // App1".
                    userCommand = $"/user {enrolledUserSid} ";
                }

                // Check if Sfd common registries are updated with MDM account ID and Targeted user SID.
                // TargetedUserSID is required for first sign-in flow where enrolled user sid can be empty
                // and app installation will be in user context.Passinfg the enrolled user sid for app installation
                // will cause failure in handler as the user profile is not created.
                await this.queueApplicationRegistryOperation.CheckAndUpdateSfdCommonRegistryAsync(enrolledUserSid).ConfigureAwait(false);

                // Both manifest lists must be non-empty. Otherwise exit code 1 is returned with
                // the message in StandardOutput rather than StandardError, and nothing is passed
                // to the deploy tool.
                if (applicationEntity.ContentManifests.Count == 0 || applicationEntity.DeploymentManifests.Count == 0)
                {
                    processResult.ExitCode = 1;
                    processResult.StandardOutput = "Could not find content manifest/deployment manifest for application - " + applicationEntity.ApplicationIdentifier + " ";
                    return processResult;
                }

                if (!this.fileSystemWrapper.IsDirectoryExists(baseDirectoryPath))
                {
                    this.fileSystemWrapper.CreateDirectory(baseDirectoryPath);
                }

                if (!this.fileSystemWrapper.IsDirectoryExists(contentManifestsDirectoryPath))
                {
                    this.fileSystemWrapper.CreateDirectory(contentManifestsDirectoryPath);
                }

                if (!this.fileSystemWrapper.IsDirectoryExists(deploymentManifestsDirectoryPath))
                {
                    this.fileSystemWrapper.CreateDirectory(deploymentManifestsDirectoryPath);
                }

                foreach (var contentManifest in applicationEntity.ContentManifests)
                {
                    // Each manifest file gets a new GUID name, so several manifests for one app
                    // never overwrite each other. The encryption flag from the caller decides how
                    // the helper writes the file.
                    var file = Path.Combine(contentManifestsDirectoryPath, $"CM_{Guid.NewGuid().ToString("N")}.xml");
                    this.logger.LogDebug("Writing content manifest for application {ApplicationIdentifier} to {FilePath}", applicationEntity.ApplicationIdentifier, file);
                    await this.contentManifestHelper.WriteContentManifestAsync(file, contentManifest, isCMEncryptionEnabled).ConfigureAwait(false);
                }

                foreach (var deploymentManifest in applicationEntity.DeploymentManifests)
                {
                    var file = Path.Combine(deploymentManifestsDirectoryPath, $"DM_{Guid.NewGuid().ToString("N")}.xml");
                    this.logger.LogDebug("The deploy manifest for application with identifier {ApplicationIdentifier} is {@DeployManifest}", applicationEntity.ApplicationIdentifier, deploymentManifest);
                    // Deployment manifests are written as plain text straight from the response
                    // string, with no encryption option.
                    this.fileSystemWrapper.WriteAllText(file, deploymentManifest);
                }

                // Collects the result of every add step. A failing step does not stop later ones;
                // success is judged once, after all content manifests, deployment manifests and
                // the policy have been submitted.
                var executionOutput = new List<ProcessResult>();
                // The files are read back from the folder rather than from the in-memory lists, so
                // only files with the .xml pattern in that folder are submitted. All content
                // manifests are added before any deployment manifest.
                foreach (var file in this.fileSystemWrapper.EnumerateFiles(contentManifestsDirectoryPath, "*.xml"))
                {
                    executionOutput.Add(await this.deployCommandExecutor.ExecuteProcessAsync($"{userCommand}/addcm \"{file}\"").ConfigureAwait(false));
                }

                foreach (var file in this.fileSystemWrapper.EnumerateFiles(deploymentManifestsDirectoryPath, "*.xml"))
                {
                    executionOutput.Add(await this.deployCommandExecutor.ExecuteProcessAsync($"{userCommand}/adddm \"{file}\"").ConfigureAwait(false));
                }

                if (applicationEntity.PolicyData != null)
                {
                    var policiesDirectoryPath = Path.Combine(baseDirectoryPath, "AppPolicies");

                    if (!this.fileSystemWrapper.IsDirectoryExists(policiesDirectoryPath))
                    {
                        this.fileSystemWrapper.CreateDirectory(policiesDirectoryPath);
                    }

                    // The policy file is named from the current tick count, and its JSON is the
                    // serialized PolicyData.
                    var policyFilePath = Path.Combine(policiesDirectoryPath, $"AP_{DateTime.Now.Ticks}.json");
                    this.fileSystemWrapper.WriteAllText(policyFilePath, Serialize.ToJson(applicationEntity.PolicyData));
                    // The policy command is keyed by /appid and does not carry the user switch,
                    // unlike the manifest commands.
                    executionOutput.Add(await this.deployCommandExecutor.ExecuteProcessAsync($"/appid {applicationEntity.ApplicationIdentifier}  /addpolicy \"{policyFilePath}\"").ConfigureAwait(false));
                }

                // check if the content/deployment manifests application policies are successfully applied.
                if (executionOutput.All(x => x.ExitCode == 0))
                {
                    // Gives the "/enable ..." prefix, or an empty string when nothing is enabled.
                    var installModeCommand = QueueApplication.GetInstallModeCommand(applicationEntity.InstallMode, isRequiredApp, applicationProcessingRequest.IsGeneratedByOnetimeOverride);
                    // Example: InstallMode 0, required app, no override, user context gives
                    // "/enable required /user S-x /deploy install App1".
                    string queueCommand = $"{installModeCommand}{userCommand}/deploy install {applicationEntity.ApplicationIdentifier}";

                    if (rollbackAppDetails != null)
                    {
                        // install context check : device | user
                        var rollBackUserSid = rollbackAppDetails.RollbackAppContext.Equals("device", StringComparison.OrdinalIgnoreCase) ? "S-1-5-18" : enrolledUserSid;
                        // The rollback switches go in front of the same install-mode, user and
                        // deploy parts, so the command differs only by the /rollback and
                        // /rollbackuser prefix.
                        queueCommand = $"/rollback {rollbackAppDetails.RollbackAppBuildVersion} /rollbackuser {rollBackUserSid} {installModeCommand}{userCommand}/deploy install {applicationEntity.ApplicationIdentifier}";
                    }

                    // This deploy result replaces the default ProcessResult and is what the method
                    // returns. The follow-up registry, dependency and workflow steps below run
                    // whatever its exit code is.
                    processResult = await this.deployCommandExecutor.ExecuteProcessAsync(queueCommand).ConfigureAwait(false);

                    if (await this.ShouldWriteLocUriAsync().ConfigureAwait(false))
                    {
                        this.logger.LogInformation("Adding all applications to tracked resources");

                        // add the app and all dependency apps to the tracked resources registry path
                        await this.queueApplicationRegistryOperation.AddAllAppsToTrackedResourcesAsync(applicationEntity, enrolledUserSid).ConfigureAwait(false);
                    }
                    else
                    {
                        this.logger.LogInformation("Applications will not be added to tracked resources");
                    }

                    // Dependencies are saved, then any new resource action is created, then
                    // existing actions are reconciled. That reconcile step only acts when there is
                    // no workflow UUID, while creation needs one, so the two never both run.
                    await this.SaveAppDependenciesAsync(applicationEntity).ConfigureAwait(false);
                    await this.CreateResourceActionAsync(applicationEntity, isRequiredApp, userCommand, workflowUuid, applicationProcessingRequest.IsGeneratedByOnetimeOverride).ConfigureAwait(false);
                    await this.CheckAndUpdateResourceActionsAsync(applicationEntity, userCommand, workflowUuid, applicationProcessingRequest.IsGeneratedByOnetimeOverride).ConfigureAwait(false);
                }
                else
                {
                    // When any add step failed, the deploy install is never issued, and the caller
                    // receives the empty default ProcessResult built at the start.
                    this.logger.LogError("Failed to queue application installation with identifier {ApplicationIdentifier}", applicationEntity.ApplicationIdentifier);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed. The caller gets whatever processResult held
                // at that point, which is the default unless the deploy command already returned.
                this.logger.LogError(e, "Error while queuing application with application identifier {ApplicationIdentifier} for installation.", applicationEntity.ApplicationIdentifier);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the semaphore slot is freed
                // and the per-call folder is removed recursively together with every manifest and
                // policy file.
                QueueApplication.ApplicationInstallLock.Release();
                if (this.fileSystemWrapper.IsDirectoryExists(baseDirectoryPath))
                {
                    this.fileSystemWrapper.DeleteDirectory(baseDirectoryPath, true);
                }
            }

            return processResult;
        }

        /// <inheritdoc />
        public async Task<ProcessResult> QueueApplicationUninstallationAsync(string applicationId, string entitledUserSid, bool isGeneratedByOnetimeOverride)
        {
            try
            {
                // Builds the command from optional parts, dropping the null ones. Example: SID
                // "S-x" with override gives "/user S-x /enable forceremoval /deploy uninstall
                // App1", while no SID and no override gives "/deploy uninstall App1".
                var uninstallCommand = string.Join(
                    string.Empty,
                    new[]
                                {
                                    string.IsNullOrWhiteSpace(entitledUserSid) ? null : $"/user {entitledUserSid} ",
                                    isGeneratedByOnetimeOverride ? "/enable forceremoval " : null,
                                    $"/deploy uninstall {applicationId}"
                                }.Where(part => part != null));

                this.logger.LogDebug("Queueing application uninstallation for ApplicationId: {ApplicationId}, ForceRemoval: {ForceRemoval}, HasUserSid: {HasUserSid}, GeneratedByOnetimeOverride: {GeneratedByOnetimeOverride}",
                             applicationId,
                             isGeneratedByOnetimeOverride,
                             string.IsNullOrWhiteSpace(entitledUserSid) == false,
                             isGeneratedByOnetimeOverride);

                // Unlike installs, uninstalls take no semaphore and write no files; the single
                // command goes straight to the executor.
                return await this.deployCommandExecutor.ExecuteProcessAsync(uninstallCommand).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Error while queuing application uninstall with application identifier {ApplicationIdentifier} for installation.", applicationId);
                // On an exception the caller gets an empty default ProcessResult, not an error
                // code.
                return new ProcessResult();
            }
        }

        /// <summary>
        /// Treats installMode as bit flags: 1 adds assume, 2 adds required, 4 adds hide.
        /// isRequiredApp also adds required, and the override adds forceinstall. Example: mode 5,
        /// not required, override gives "/enable assume,hide,forceinstall "; mode 0, required, no
        /// override gives "/enable required ".
        /// </summary>
        private static string GetInstallModeCommand(int installMode, bool isRequiredApp, bool isGeneratedByOnetimeOverride)
        {
            // No install mode & not required app & one time override is not active - do not add template command
            if (installMode == 0 && !isRequiredApp)
            {
                // With no mode bits and no required flag, the override alone gives "/enable
                // forceinstall ". Without the override the result is an empty string, so no
                // /enable switch is emitted.
                if (isGeneratedByOnetimeOverride)
                {
                    return "/enable forceinstall ";
                }

                return string.Empty;
            }

            List<string> installCommands = new List<string>();

            if ((installMode & 1) > 0)
            {
                installCommands.Add("assume");
            }

            // Required appears once even when both the request flag and bit 2 are set.
            if (isRequiredApp || (installMode & 2) > 0)
            {
                // Required app does not have required flag explicitly in template
                installCommands.Add("required");
            }

            if ((installMode & 4) > 0)
            {
                installCommands.Add("hide");
            }

            if (isGeneratedByOnetimeOverride)
            {
                installCommands.Add("forceinstall");
            }

            // Flags are comma-joined in the fixed order assume, required, hide, forceinstall, with
            // a trailing space so the user switch or /deploy can follow directly.
            return $"/enable {string.Join(",", installCommands)} ";
        }

        /// <summary>
        /// Returns true only when unified app sampling is off and SFD delivery via the hub is also
        /// off. Either flag being on suppresses tracked-resource writes.
        /// </summary>
        private async Task<bool> ShouldWriteLocUriAsync()
        {
            // skip writing the loc uri in the tracked resource registry, if the feature flag to sample process status is enabled
            if (await this.unifiedAppSampleUtility.IsUnifiedAppSamplingEnabledAsync().ConfigureAwait(false))
            {
                return false;
            }

            // skip writing the loc uri in the tracked resource registry, if the SFD execution is delegated to hub. This is only needed when the agent
            // is installing the app and tracking the status provided in the content and deployment manifests.
            return await this.sfdUtility.IsSfdDeliveryViaHubEnabledAsync().ConfigureAwait(false) == false;
        }

        /// <summary>
        /// Turns each dependency into an app-to-dependency pair. A null DependencyApps is treated
        /// as empty, and the provider is not called when there are no pairs.
        /// </summary>
        private async Task SaveAppDependenciesAsync(ApplicationResponse applicationEntity)
        {
            var dependencyList = new List<AppDependencyModel>();
            foreach (var app in applicationEntity.DependencyApps ?? Enumerable.Empty<DependencyAppDetails>())
            {
                dependencyList.Add(new AppDependencyModel
                {
                    ApplicationId = applicationEntity.ApplicationIdentifier,
                    DependencyId = app.ApplicationIdentifier
                });
            }

            if (dependencyList.Any())
            {
                // save the apps dependency info to the database for detection later
                await this.appDependencyProvider.AddAppDependenciesAsync(dependencyList).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs only for apps marked required by the request, when template bit 2 is not set and a
        /// workflow UUID exists. The stored action is rebuilt with isRequiredApp false, so it omits
        /// "required"; for example mode 4 gives "/enable hide  /deploy install App1".
        /// </summary>
        private async Task CreateResourceActionAsync(ApplicationResponse applicationEntity, bool isRequiredApp, string userCommand, string workflowUuid, bool isGeneratedByOnetimeOverride)
        {
            // if install command does not have required command, create resource actions with it and update it in DB
            if (isRequiredApp && (applicationEntity.InstallMode & 2) == 0 && !string.IsNullOrEmpty(workflowUuid))
            {
                var installModeCommand = QueueApplication.GetInstallModeCommand(applicationEntity.InstallMode, false, isGeneratedByOnetimeOverride);
                var command = $"{installModeCommand}{userCommand} /deploy install {applicationEntity.ApplicationIdentifier}";
                var resourceAction = new WorkflowResourceActionModel() { WorkflowUuid = workflowUuid, ResourceUuid = applicationEntity.ApplicationIdentifier, Action = command };
                await this.workflowResourceActionProvider.AddOrUpdateResourceActionsAsync(new List<WorkflowResourceActionModel>() { resourceAction });
            }
        }

        // If the entitlement is updated from required to optional, we need to remove the Required = yes entries from the install tasks if present
        // Same would be valid if the install mode is changed. required -> Hide/Assume or Hide -> Required
        private async Task CheckAndUpdateResourceActionsAsync(ApplicationResponse applicationEntity, string userCommand, string workflowUuid, bool isGeneratedByOnetimeOverride)
        {
            // Only installs without a workflow UUID reconcile stored actions for this app.
            if (string.IsNullOrEmpty(workflowUuid))
            {
                // Bit 2 means the template itself now marks the app required, so stored actions
                // for it are deleted.
                if ((applicationEntity.InstallMode & 2) > 0)
                {
                    await this.workflowResourceActionProvider.DeleteResourceActionsAsync(applicationEntity.ApplicationIdentifier).ConfigureAwait(false);
                }
                else
                {
                    // Otherwise every stored action for the app is rewritten with the current
                    // non-required command, so earlier required or hide settings are replaced.
                    // Nothing is written when no actions exist.
                    var resourceActionEntities = await this.workflowResourceActionProvider.GetAllResourceActionsAsync(applicationEntity.ApplicationIdentifier);
                    if (resourceActionEntities.Any())
                    {
                        var installModeCommand = QueueApplication.GetInstallModeCommand(applicationEntity.InstallMode, false, isGeneratedByOnetimeOverride);
                        var command = $"{installModeCommand}{userCommand} /deploy install {applicationEntity.ApplicationIdentifier}";
                        foreach (var resource in resourceActionEntities)
                        {
                            resource.Action = command;
                        }

                        await this.workflowResourceActionProvider.AddOrUpdateResourceActionsAsync(resourceActionEntities).ConfigureAwait(false);
                    }
                }
            }
        }
    }
}
