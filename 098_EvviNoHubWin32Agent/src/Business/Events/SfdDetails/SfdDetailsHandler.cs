/*
 * Reports the installed SFD version to the server as an application sample, choosing between a
 * unified sample and a pair of legacy samples depending on whether unified app sampling is
 * enabled. SendInstalledSfdDetailsAsync reads the installed version only when the deploy command
 * is present and passes it to SendSfdDetailsAsync. That method drops blank versions and logs,
 * rather than rethrows, failures from either path. The unified path sends one partial request
 * carrying the deployment application entry and the active user's id. The legacy path sends a
 * selective list sample followed by a partial managed list sample.
 */
using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.UnifiedAppSample;
using Core.Business;
using Core.Model;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Enums;
using AgentHandler.UnifiedAppSample;

namespace EvviNo.Hub.Win32Agent.Business.Events.SfdDetails
{
    public class SfdDetailsHandler : ISfdDetailsHandler
    {
        private readonly ISelectiveApplicationListSampleReporter selectiveApplicationSampleReporter;
        private readonly ISendManagedApplicationSample managedApplicationSampleReporter;
        private readonly IUnifiedAppSampleUtility unifiedAppSampleUtility;
        /// <summary>
        /// Supplies the active user whose id is attached to unified samples.
        /// </summary>
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IUnifiedAppSampleSender unifiedAppSampleSender;
        private readonly ISfdUtility sfdUtility;
        /// <summary>
        /// Consulted only to check whether the deploy command exists before the installed version
        /// is read.
        /// </summary>
        private readonly IDeployCommandExecutor deployCommandExecutor;
        private readonly ILogger<SfdDetailsHandler> logger;

        public SfdDetailsHandler(ISendManagedApplicationSample managedApplicationSampleReporter,
            ISelectiveApplicationListSampleReporter selectiveApplicationSampleReporter,
            IUnifiedAppSampleUtility unifiedAppSampleUtility,
            IUserMapBusiness userMapBusiness,
            IUnifiedAppSampleSender unifiedAppSampleSender,
            ISfdUtility sfdUtility,
            IDeployCommandExecutor deployCommandExecutor,
            ILogger<SfdDetailsHandler> logger)
        {
            this.selectiveApplicationSampleReporter = selectiveApplicationSampleReporter;
            this.managedApplicationSampleReporter = managedApplicationSampleReporter;
            this.unifiedAppSampleUtility = unifiedAppSampleUtility;
            this.userMapBusiness = userMapBusiness;
            this.unifiedAppSampleSender = unifiedAppSampleSender;
            this.sfdUtility = sfdUtility;
            this.deployCommandExecutor = deployCommandExecutor;
            this.logger = logger;
        }

        public async Task SendInstalledSfdDetailsAsync()
        {
            // When the command is missing, nothing is sent and only a warning is logged.
            if (deployCommandExecutor.CheckIfDeployCmdExists())
            {
                var sfdVersion = await sfdUtility.GetInstalledSfdVersionAsync().ConfigureAwait(false);
                // The version object is turned into text and goes through the same blank check and
                // path choice as a version supplied by a caller.
                await SendSfdDetailsAsync(sfdVersion.ToString()).ConfigureAwait(false);
                return;
            }
            logger.LogWarning("DeployCmd.exe not found. Skipping SFD details reporting.");
        }

        public async Task SendSfdDetailsAsync(string sfdVersion)
        {
            logger.LogInformation("Sending sfd details- sfd version: {SfdVersion}", sfdVersion);
            // The try covers both sampling paths, so failures such as a send exception or a
            // malformed user id are logged here and never reach the caller.
            try
            {
                if (string.IsNullOrWhiteSpace(sfdVersion))
                {
                    logger.LogWarning("Sfd version is empty. Ignoring.");
                    return;
                }

                // Send unified app sample if feature flag is enabled
                if (await unifiedAppSampleUtility.IsUnifiedAppSamplingEnabledAsync().ConfigureAwait(false))
                {
                    await SendUnifiedAppSampleAsync(sfdVersion).ConfigureAwait(false);
                }
                else
                {
                    await SendLegacySamplesAsync(sfdVersion).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error occurred while reporting SFD details. SfdVersion : {Version}", sfdVersion);
            }
        }

        /// <summary>
        /// Sends app sample via Unified Sampling using Unified Common SDK.
        /// </summary>
        /// <param name="sfdVersion">Agent Sfd's version to include in sample.</param>
        private async Task SendUnifiedAppSampleAsync(string sfdVersion)
        {
            // The scope is disposed when the method returns, so it covers every log entry written
            // below.
            using var loggerScope = logger.BeginCorrelationIdScope();

            logger.LogInformation("Unified app sampling is enabled. SFD details will be handled through unified app sampling. SfdVersion: {SfdVersion}", sfdVersion);

            // Build the request: App Deployment sample + partial user map
            var applicationSampleRequestV1Model = new ApplicationSampleRequestV1Model();
            var applicationSamples = new List<ApplicationSampleV1Model>();
            // Marks the deployment application itself as installed, managed and agent-collected,
            // with the SFD version as its version.
            var appDeploymentSample = new ApplicationSampleV1Model
            {
                BundleIdentifier = "com.lanvaren.appdeployment",
                Management = new DeviceApplicationManagement
                {
                    IsManaged = true,
                    Status = ApplicationStatus.Managed
                },
                IsInstalled = true,
                SampleSource = SampleSource.SampleSourceAgentCollected,
                Version = sfdVersion 
            };
            applicationSamples.Add(appDeploymentSample);

            // Adds each element of the list to the repeated field. The request holds this single
            // application entry and is flagged as partial.
            applicationSampleRequestV1Model.ApplicationSamples.Add(applicationSamples);
            applicationSampleRequestV1Model.IsPartialSample = true;

            //Add user information
            var activeUserModel = await userMapBusiness.GetActiveUserModelAsync().ConfigureAwait(false);
            // A blank user UUID yields an empty ByteString. Otherwise the text is parsed as a Guid
            // and its 16 bytes from ToByteArray are sent; those bytes put the first three Guid
            // fields in little-endian order. A malformed UUID throws FormatException, which
            // SendSfdDetailsAsync catches, and no sample is sent.
            applicationSampleRequestV1Model.UserUuid = string.IsNullOrWhiteSpace(activeUserModel.UserUuid)
                       ? ByteString.Empty
                       : ByteString.CopyFrom(Guid.Parse(activeUserModel.UserUuid).ToByteArray());
            
            // A false result is only logged; nothing is retried here.
            if (await unifiedAppSampleSender.SendUnifiedAppSampleAsync(applicationSampleRequestV1Model).ConfigureAwait(false))
            {
                logger.LogInformation("Sfd version is reported successfully via unified app sample. SfdVersion: {SfdVersion}", sfdVersion);
            }
            else
            {
                logger.LogError("Failed to send sfd version via unified app sample. SfdVersion: {SfdVersion}", sfdVersion);
            }
        }

        /// <summary>
        /// Sends app sample via legacy sampling system.
        /// </summary>
        /// <param name="sfdVersion">Agent Sfd's version to include in sample.</param>
        private async Task SendLegacySamplesAsync(string sfdVersion)
        {
            // Legacy path, step one: a selective list sample that lists the deployment application
            // as installed, with zero sizes and an empty uninstalled list.
            var appDeploymentModel = new SelectiveApplicationListSampleModel
            {
                ApplicationId = "com.lanvaren.appdeployment",
                Version = sfdVersion,
                Size = 0,
                DynamicSize = 0
            };
            var installedApplicationsList = new List<SelectiveApplicationListSampleModel>
            {
                appDeploymentModel
            };
            var selectiveApplicationSampleRequest = new SelectiveApplicationListSampleRequest
            {
                InstalledApplications = installedApplicationsList,
                UnInstalledAppIds = new List<SelectiveApplicationListSampleModel>()
            };
            // If this send throws, the managed sample below is skipped and SendSfdDetailsAsync
            // logs the exception.
            await selectiveApplicationSampleReporter.SendSampleAsync(selectiveApplicationSampleRequest).ConfigureAwait(false);

            // Success is logged once SendSampleAsync completes without throwing; no result of the
            // send is examined.
            logger.LogInformation("Sfd version is reported successfully via SAL sample. SfdVersion: {SfdVersion}", sfdVersion);

            // The managed sample carries no version, only the application's managed status and a
            // fixed ManagementFlag.
            var adActiveApplication = new ManagedApplicationInformationSampleModel
            {
                ApplicationId = "com.lanvaren.appdeployment",
                AppStatus = AppStatus.MANAGED.ToString(),
                ManagementFlag = 5
            };

            // IsPartial marks the list as holding just this one entry.
            var managedApplicationSampleRequest = new ManagedApplicationListSampleRequest
            {
                IsPartial = true,
                ManagedApplication = new List<ManagedApplicationInformationSampleModel>
                {
                    adActiveApplication
                }
            };
            await managedApplicationSampleReporter.SendSampleAsync(managedApplicationSampleRequest).ConfigureAwait(false);

            logger.LogInformation("Sfd version is reported successfully via SMAL sample. SfdVersion: {SfdVersion}", sfdVersion);
        }
    }
}
