/*
 * Handles the Windows information query command by sending samples through the sample sender,
 * gated first by the ServerManagement feature flag and then by agent behaviour. With the flag on
 * and behaviour Windows10WithoutOmaDm, the WindowsInformationSample is sent, and the
 * WindowsServerFeaturesSample follows only when the host type is a server operating system. Every
 * skipped branch is logged and still returns Completed, and only an exception yields a different
 * result.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class WindowsInformationQueryHandler : ICommandHandler
    {
        private readonly ISampleSenderV2 sampleSenderV2;
        private readonly IEnrollmentStatusManager enrollmentStatusManager;
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<WindowsInformationQueryHandler> logger;

        public WindowsInformationQueryHandler(
            ISampleSenderV2 sampleSenderV2,
            IEnrollmentStatusManager enrollmentStatusManager,
            IFeatureHelper featureHelper,
            ILogger<WindowsInformationQueryHandler> logger)
        {
            this.sampleSenderV2 = sampleSenderV2;
            this.enrollmentStatusManager = enrollmentStatusManager;
            this.featureHelper = featureHelper;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                // Check WindowsServerManagement flag is enabled
                if (featureHelper.GetFeatureKeyValue("ServerManagement", false))
                {
                    // Behaviour is read only once the flag is on, so a disabled flag avoids this
                    // lookup entirely.
                    var behaviour = await enrollmentStatusManager.GetAgentBehaviourAsync()
                        .ConfigureAwait(false);

                    if (behaviour == AgentBehaviourType.Windows10WithoutOmaDm)
                    {
                        // We always send WindowsInformationSample
                        // regardless of ServerOS or not.
                        await sampleSenderV2.SendSampleAsync(SampleType.WindowsInformationSample)
                            .ConfigureAwait(false);
                        
                        // check if device is a Windows Server
                        var agentHostType = await enrollmentStatusManager.GetAgentHostTypeAsync().ConfigureAwait(false);
                        // The host type is queried after the information sample has been sent, so
                        // an exception here still leaves that sample sent and ends in the catch
                        // block.
                        if (agentHostType == AgentHostType.Windows10WithServerOperatingSystem)
                        {
                            logger.LogDebug(
                                "WindowsInformationSample querying command sends WindowsServerFeaturesSample on a Windows Server device.");
                            await sampleSenderV2.SendSampleAsync(SampleType.WindowsServerFeaturesSample).ConfigureAwait(false);
                        }
                        else
                        {
                            logger.LogDebug("Device is not a Windows Server. Skipping WindowsServerFeaturesSample.");
                        }
                    }
                    else
                    {
                        logger.LogWarning(
                            "Agent Behaviour is not Windows10WithoutOMADM. Skipping WindowsInformationSample and WindowsServerFeaturesSample.");
                    }
                }
                else
                {
                    logger.LogDebug(
                        "WindowsServerManagement FF is not turned on. Skipping WindowsInformationSample and WindowsServerFeaturesSample.");
                }

                // Completed is returned on all three non-exception paths, whether samples were
                // sent or skipped.
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to process windows information command");
                // Returns a fresh ExecutionResult without setting ExecutionStatus, unlike the
                // explicit Completed above.
                return new ExecutionResult();
            }
        }
    }
}
