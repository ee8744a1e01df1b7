/*
 * Answers a profile-list command by sending a profile-list sample, but only when the enrollment
 * status manager reports the Windows10WithoutOMADM agent behaviour. Under any other behaviour it
 * logs a warning and sends nothing.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using Microsoft.Extensions.Logging;
using LegacyExecutionResult = VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionResult;
using ExecutionStatus = VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class ProfileListQueryHandler : ICommandHandler
    {
        private readonly IEnrollmentStatusManager enrollmentStatusManager;
        private readonly ILogger<ProfileListQueryHandler> logger;
        private readonly ISampleSenderV2 sampleSenderV2;

        public ProfileListQueryHandler(
            IEnrollmentStatusManager enrollmentStatusManager,
            ILogger<ProfileListQueryHandler> logger,
            ISampleSenderV2 sampleSenderV2)
        {
            this.enrollmentStatusManager = enrollmentStatusManager;
            this.logger = logger;
            this.sampleSenderV2 = sampleSenderV2;
        }

        public async Task<LegacyExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                var agentBehaviour = await this.enrollmentStatusManager.GetAgentBehaviourAsync().ConfigureAwait(false);
                if (agentBehaviour == AgentBehaviourType.Windows10WithoutOMADM)
                {
                    await this.sampleSenderV2.SendSampleAsync(SampleType.ProfileListSample).ConfigureAwait(false);
                }
                else
                {
                    this.logger.LogWarning("Agent Behaviour is not Windows10WithoutOMADM. Skipping ProfileListSample.");
                }

                // Completed is returned whether or not the sample was sent, so a skipped send
                // looks like success to the caller.
                return new LegacyExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Completed
                };
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to process profile list command.");
                // On an exception, the result is returned without its status set, so it keeps
                // whatever default ExecutionResult gives it.
                return new LegacyExecutionResult();
            }
        }
    }
}
