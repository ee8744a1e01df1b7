/*
 * Answers a certificate-list query by asking the unified handler for the agent behaviour type and
 * sending a CertificateList sample through the sample sender only when that type is
 * Windows10WithoutOMADM. Any other behaviour type is logged as a warning and still counts as
 * success, so the command is acknowledged rather than left pending. An exception from either call
 * is logged and turned into a Failed result.
 */
using System;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Unified.Handlers;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// The query certificate list handler class
    /// </summary>
    /// <seealso cref="ICommandHandler"/>
    public class CertificateListQueryHandler : ICommandHandler
    {
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ISampleSender sampleSender;
        private readonly ILogger<CertificateListQueryHandler> logger;

        public CertificateListQueryHandler(IUnifiedHandler unifiedHandler, ISampleSender sampleSender, ILogger<CertificateListQueryHandler> logger)
        {
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Enforce.NotNull(sampleSender, nameof(sampleSender));

            this.unifiedHandler = unifiedHandler;
            this.sampleSender = sampleSender;
            this.logger = logger;
        }

        /// <summary>
        /// Processes the command asynchronous.
        /// </summary>
        /// <param name="commandDetails">The command details.</param>
        /// <returns></returns>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                // The behaviour type is fetched again on every command rather than cached, so the
                // decision follows whatever the unified handler reports at that moment.
                if (await this.unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false) == AgentBehaviourType.Windows10WithoutOMADM)
                {
                    await this.sampleSender.SendSampleAsync(SampleType.CertificateList).ConfigureAwait(false);
                }
                else
                {
                    this.logger.LogWarning("Agent Behavior is not Windows10WithoutOMADM. Hence not sending CertificateListSample");
                }

                // Reached both after a send and after the warning branch. The value returned by
                // SendSampleAsync is not examined here, so only an exception marks the command as
                // Failed.
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Successful };
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Unable to process certificate list sample command.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }
    }
}
